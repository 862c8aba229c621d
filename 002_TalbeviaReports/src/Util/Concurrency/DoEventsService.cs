using System.Windows.Forms;

namespace Talbevia.Reports.Util.Concurrency
{
    public class DoEventsService : IDoEvents
    {
        public void DoEvents()
        {
            Application.DoEvents();
        }
    }
}
