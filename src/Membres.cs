/*
 * Reads and writes member rows in the MEMBRES table, with all work done inside the two
 * constructors over a connection built from the "DBConnex" connection string. The first
 * constructor loads every member into a list returned through an out parameter. The second either
 * updates an existing row or inserts a new one. Before an insert it takes the next key from a
 * counter in PARAMS_STK and moves an uploaded image, named in the controller's session, into that
 * key's folder. Each constructor opens and closes its own connection, logs SqlException to a file,
 * and reports write success only through inUse.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Web;
using Decembre.Controllers;
using System.Configuration;

namespace Decembre.Models
{
    public class Membres
    {
        private SqlConnection con = null;
        private SqlCommand cmd = null;
        /// <summary>
        /// Set true only when the update or insert affects at least one row; it stays false after
        /// an exception or when zero rows change.
        /// </summary>
        private bool inuse = false;
        /// <summary>
        /// Static, so every instance shares it: threads in this process cannot read and advance the
        /// counter at the same time, and two inserts never get the same key.
        /// </summary>
        private static readonly object stkLock = new object();

        public bool inUse
        {
            get { return inuse; }
        }
 
        /// <summary>
        /// Fills data with all members ordered by NOM descending; data is null when the table has
        /// no rows or a SqlException occurs.
        /// </summary>
        public Membres(out List<Membre> data)
        {
            con = new SqlConnection(ConfigurationManager.ConnectionStrings["DBConnex"].ConnectionString);
            try
            {
                con.Open();
                cmd = new SqlCommand();
                cmd.CommandText = "select * from MEMBRES order by (NOM) DESC";
                cmd.Connection = con;
                SqlDataReader dr = cmd.ExecuteReader();
                if (dr.HasRows)
                {
                    data = new List<Membre>();
                    while (dr.Read())
                    {
                        // Columns are read by position, so the table's column order must match
                        // these indexes; ID, ACTIF and PHOTOS are read without a null check.
                        string id = dr.GetString(0);
                        string nom = (dr[1] == DBNull.Value) ? "" : dr.GetString(1);
                        string prenom = (dr[2] == DBNull.Value) ? "" : dr.GetString(2);
                        // A null date becomes DateTime.MinValue, just as null strings become "".
                        DateTime d1 = (dr[3] != DBNull.Value) ? dr.GetDateTime(3) : new DateTime();
                        DateTime d2 = (dr[4] != DBNull.Value) ? dr.GetDateTime(4) : new DateTime();
                        Boolean actif = dr.GetBoolean(5);
                        string phone = (dr[6] == DBNull.Value) ? "" : dr.GetString(6);
                        string mail = (dr[7] == DBNull.Value) ? "" : dr.GetString(7);
                        string photo = dr.GetString(8);
                        string adr = (dr[9] == DBNull.Value) ? "" : dr.GetString(9);
                        string desc = (dr[10] == DBNull.Value) ? "" : dr.GetString(10);
                        data.Add(new Membre() {
                            ID = id,
                            NOM = nom,
                            PRENOM = prenom,
                            DATE_NAISSANCE = d1,
                            DATE_INSCRIPTION = d2,
                            ACTIF = actif,
                            TELEPHONE = phone,
                            EMAIL = mail,
                            PHOTOS = photo,
                            ADRESSE = adr,
                            DESCRIPTION = desc });
                    }
                }
                else data = null;
            }
            catch (SqlException e)
            {
                data = null;
                // The relative path resolves against the process's working directory, and the
                // writer appends rather than overwrites.
                var w = new StreamWriter("myAppLog", true);
                w.WriteLine(e.Server + ":" + e.Message);
                w.Close();
            }
            finally
            {
                // Runs on success and failure alike, so the connection is released even when
                // reading throws.
                con.Close();
            }
        }

        /// <summary>
        /// With update true, writes up's fields over the row whose ID is up.ID; otherwise inserts
        /// up under a newly generated key. ctr supplies the session and path mapping that only the
        /// insert uses.
        /// </summary>
        public Membres(Membre up, AdminController ctr, bool update = true)
        {
            con = new SqlConnection(ConfigurationManager.ConnectionStrings["DBConnex"].ConnectionString);
            try
            {
                con.Open();
                cmd = new SqlCommand();
                cmd.Connection = con;
                cmd.Parameters.AddWithValue("@nom", up.NOM);
                cmd.Parameters.AddWithValue("@prenom", up.PRENOM);
                cmd.Parameters.AddWithValue("@d1", up.DATE_NAISSANCE);
                cmd.Parameters.AddWithValue("@d2", up.DATE_INSCRIPTION);
                cmd.Parameters.AddWithValue("@actif", up.ACTIF);
                cmd.Parameters.AddWithValue("@phone", up.TELEPHONE);
                cmd.Parameters.AddWithValue("@mail", up.EMAIL);
                cmd.Parameters.AddWithValue("@adr", up.ADRESSE);
                cmd.Parameters.AddWithValue("@desc", up.DESCRIPTION);
                // Added on both paths but referenced only by the insert statement.
                cmd.Parameters.AddWithValue("@antony", up.ANTONY);
                if (update)
                {
                    cmd.Parameters.AddWithValue("@id", up.ID);
                    cmd.CommandText = "update MEMBRES set NOM=@nom,PRENOM=@prenom,DATE_NAISSANCE=@d1,DATE_INSCRIPTION=@d2,ACTIF=@actif,TELEPHONE=@phone,EMAIL=@mail,ADRESSE=@adr,DESCRIPTION=@desc where ID=@id";
                    int n = cmd.ExecuteNonQuery();
                    if (n > 0) inuse = true;
                }
                else
                {
                    string absolutePath = null;
                    string stk;
                    lock (stkLock)
                    {
                        cmd.CommandText = "select STK_MEMBRE from PARAMS_STK";
                        // A missing counter row yields "", which seeds the sequence.
                        stk = (cmd.ExecuteScalar() == null) ? "" : (string)cmd.ExecuteScalar();
                        if (stk == "")
                        {
                            stk = "STK_0001";
                            cmd.Parameters.AddWithValue("@stk", stk);
                            cmd.CommandText = "insert into PARAMS_STK (STK_MEMBRE) values (@stk)";
                            cmd.ExecuteNonQuery();
                        }
                        else
                        {
                            // Takes the number after the underscore and adds one: "STK_0041" gives
                            // 41 + 1, formatted as "STK_0042". Values above 9999 produce five
                            // digits.
                            stk = String.Format("STK_{0:0000}", Convert.ToInt32(stk.Split('_')[1])+1);
                            cmd.Parameters.AddWithValue("@stk", stk);
                            cmd.CommandText = "update PARAMS_STK set STK_MEMBRE=@stk";
                            cmd.ExecuteNonQuery();
                        }
                    }
                    // The session entry is removed before the move, so a later insert cannot reuse
                    // it.
                    if (ctr.Session["file_importer"] != null)
                    {
                        string _to_move = (string)ctr.Session["file_importer"];
                        ctr.Session.Remove("file_importer");
                        if (!Directory.Exists(ctr.Server.MapPath("~/Users/" + stk)))
                            Directory.CreateDirectory(ctr.Server.MapPath("~/Users/" + stk));
                        // CreateDirectory also creates missing parents and does nothing if the
                        // folder already exists.
                        Directory.CreateDirectory(ctr.Server.MapPath("~/Users/" + stk + "/Images"));
                        if (File.Exists(_to_move))
                        {
                            FileInfo imgInfo = new FileInfo(_to_move);

                            // This is the physical path used for the move; serverPath is the
                            // site-relative form stored in PHOTOS.
                            absolutePath = ctr.Server.MapPath("~/Users/" + stk + "/Images/" + stk + "_curpro" + imgInfo.Extension);
                            string serverPath = "/Users/" + stk + "/Images/" + stk + "_curpro" + imgInfo.Extension;
                            File.Move(_to_move, absolutePath);
                            cmd.Parameters.AddWithValue("@photos", serverPath);
                        }
                    }
                    // Values are positional, so this list must follow MEMBRES column order;
                    // without a moved image, PHOTOS takes its column default.
                    cmd.CommandText = "insert into MEMBRES values (@stk,@nom,@prenom,@d1,@d2,@actif,@phone,@mail," + ((absolutePath == null) ? "default" : "@photos") + ",@adr,@desc,@antony)";
                    int n = cmd.ExecuteNonQuery();
                    if (n > 0)
                    {
                        inuse = true;
                    }
                }
            }
            catch (SqlException e)
            {
                // The failure is only logged; inUse stays false, which is the caller's only
                // signal.
                var w = new StreamWriter("myAppLog", true);
                w.WriteLine(e.Server + ":" + e.Message);
                w.Close();
            }
            finally
            {
                con.Close();
            }
        }
    }
}
