/*
 * A plain model with one property per member field. MVC model binding fills it from posted forms
 * in AdminController, and it is passed to the views, with no logic or validation of its own.
 */
using System;

namespace Decembre.Models
{
    public class Membre
    {
        public string ID { get; set; }
        public string NOM { get; set; }
        public string PRENOM { get; set; }
        public DateTime DATE_NAISSANCE { get; set; }
        public DateTime DATE_INSCRIPTION { get; set; }
        public Boolean ACTIF { get; set; }
        public string TELEPHONE { get; set; }
        public string EMAIL { get; set; }
        public string PHOTOS { get; set; }
        public string ADRESSE { get; set; }
        public string DESCRIPTION { get; set; }
        public Boolean ANTONY { get; set; }
    }
}
