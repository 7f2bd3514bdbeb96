using Components.Logic.Model;
using System.Collections.Generic;

namespace MU320Configurator.ViewModel
{
    /// <summary>
    /// Logic board of a monitoring node (SIMG or SIML): one equation per generic output of the
    /// node.
    /// </summary>
    public class DataModelBoardViewModel : LnBoardViewModel
    {
        public AbstractLnLogic lnLogic { get { return LnLogic; } }

        public string TitleLabel { get { return lnLogic != null ? lnLogic.ln.name : string.Empty; } }

        public List<LogicEquation> LogicEquations { get { return lnLogic.LogicEquations(); } }
    }
}
