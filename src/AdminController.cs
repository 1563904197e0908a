/*
 * Admin pages for listing, creating and editing Membre records. GET actions load data for their
 * views. POST actions hand the posted member to a Membres object: they go back to the list when
 * its inUse flag is true and otherwise show the form again. A photo upload through Importer ends
 * on the Create form.
 */
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Mvc;
using Decembre.Models;

namespace Decembre.Controllers
{
    public class AdminController : Controller
    {
        public ActionResult Index()
        {
            List<Membre> data;
            // The Membres constructor fills data through its out parameter, and that list becomes
            // the view's model.
            new Membres(out data);
            return View(data);
        }

        /// <summary>
        /// Saves the uploaded photo under ~/Users/; its path waits in Session["file_importer"] for
        /// the next member created.
        /// </summary>
        [HttpPost]
        public ActionResult Importer(HttpPostedFileBase file)
        {
            if (file != null)
            {
                Directory.CreateDirectory(Server.MapPath("~/Users"));
                // Path.GetFileName keeps only the name part of the client's file name, so
                // C:\pics\a.jpg is saved as ~/Users/a.jpg. Two uploads with the same name map to
                // one path.
                string path = Server.MapPath("~/Users/" + Path.GetFileName(file.FileName));
                file.SaveAs(path);
                Session["file_importer"] = path;
            }
            return RedirectToAction("Create");
        }

        public ActionResult Create()
        {
            return View();
        }

        [HttpPost]
        public ActionResult Create(Membre membre)
        {
            // Create passes false as the third argument, where Edit leaves it out. When inUse is
            // false, the form comes back with the posted values.
            if (new Membres(membre, this, false).inUse) return RedirectToAction("Index");
            return View(membre);
        }

        public ActionResult Edit(string id)
        {
            List<Membre> data;
            new Membres(out data);
            // data may be null, and Find gives null when no ID matches, so the view can receive a
            // null model.
            return View(data == null ? null : data.Find(m => m.ID == id));
        }

        [HttpPost]
        public ActionResult Edit(Membre membre)
        {
            if (new Membres(membre, this).inUse) return RedirectToAction("Index");
            return View(membre);
        }
    }
}
