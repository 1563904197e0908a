using System.Collections.Generic;
using System.Web.Mvc;
using Decembre.Models;

namespace Decembre.Controllers
{
    public class AdminController : Controller
    {
        public ActionResult Index()
        {
            List<Membre> data;
            new Membres(out data);
            return View(data);
        }
    }
}
