/*
 * Exposes the localized OR label text from the resources.
 */
namespace Components.Logic.ViewModel
{
    public class LogicOrViewModel
    {
        public string ORLabel { get { return Properties.Resources.OR; } }

        public LogicOrViewModel()
        {
        }
    }
}
