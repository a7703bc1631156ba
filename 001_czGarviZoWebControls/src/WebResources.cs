using System.Web.UI;

// Client scripts of the Calendar control (embedded by Resources.props): the calendar, its setup and one
// names file per Calendar.eLanguage member.
[assembly: WebResource("cz.GarviZo.WebControls.Resources.calendar.js", "text/javascript")]
[assembly: WebResource("cz.GarviZo.WebControls.Resources.calendar-setup.js", "text/javascript")]
[assembly: WebResource("cz.GarviZo.WebControls.Resources.calendar-cs.js", "text/javascript")]
[assembly: WebResource("cz.GarviZo.WebControls.Resources.calendar-en.js", "text/javascript")]
[assembly: WebResource("cz.GarviZo.WebControls.Resources.calendar-de.js", "text/javascript")]
[assembly: WebResource("cz.GarviZo.WebControls.Resources.calendar-fr.js", "text/javascript")]
[assembly: WebResource("cz.GarviZo.WebControls.Resources.calendar-it.js", "text/javascript")]
[assembly: WebResource("cz.GarviZo.WebControls.Resources.calendar-ru.js", "text/javascript")]
[assembly: WebResource("cz.GarviZo.WebControls.Resources.calendar-sp.js", "text/javascript")]
[assembly: WebResource("cz.GarviZo.WebControls.Resources.calendar-sk.js", "text/javascript")]
[assembly: WebResource("cz.GarviZo.WebControls.Resources.calendar-th.js", "text/javascript")]
[assembly: WebResource("cz.GarviZo.WebControls.Resources.calendar-id.js", "text/javascript")]
