/*
 * Filters lists of logical-node logic by a pre-filter category. The static constructor gives each
 * enumerated filter a list of lnType names; filters with no names added match no node.
 * SelectLnLogics keeps the nodes whose ln.lnType is listed for the filter. SelectEquations gathers
 * each kept node's LogicInputSelection results and, for CONTROL, keeps only the entries whose
 * parent DOI name is OpnCol or ClsCol.
 */
using Components.Base.Util;
using Components.Logic.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Components.Logic.Util
{
    public static class LogicFilter
    {
        private static Dictionary<LogicPreFilters, List<string>> lnTypes;

        /// <summary>
        /// Every value the enumerator list returns gets an empty list first, so the lookup in
        /// LnPredicate finds a key even for filters that have no types.
        /// </summary>
        static LogicFilter()
        {
            lnTypes = new Dictionary<LogicPreFilters, List<string>>();
            List<LogicPreFilters> filters = EnumUtil.Enumerators<LogicPreFilters>();
            foreach (LogicPreFilters filter in filters)
            {
                lnTypes.Add(filter, new List<string>());
            }

            lnTypes[LogicPreFilters.GOOSE].Add("GGIO_GOOSE");
            lnTypes[LogicPreFilters.BINARY_IN].Add("BININ");
            lnTypes[LogicPreFilters.XCBR].Add("XCBR_TYPE");
            lnTypes[LogicPreFilters.XSWI].Add("XSWI_TYPE");
            lnTypes[LogicPreFilters.SIMG].Add("SIMG_TYPE");
            lnTypes[LogicPreFilters.SIML].Add("SIML_TYPE");
            // CONTROL covers both breaker and switch node types, and its equations are narrowed
            // further in EquationPredicate.
            lnTypes[LogicPreFilters.CONTROL].AddRange(new List<string>() { "XCBR_TYPE", "XSWI_TYPE" });
        }

        public static List<AbstractLnLogic> SelectLnLogics(List<AbstractLnLogic> logicLnList, LogicPreFilters preFilter)
        {
            if (preFilter == LogicPreFilters.ALL)
            {
                // ALL returns the same list, not a copy.
                return logicLnList;
            }

            Func<AbstractLnLogic, bool> predicate = LnPredicate(preFilter);
            return logicLnList.Where(predicate).ToList();
        }

        /// <summary>
        /// Any filter other than ALL first restricts the nodes; equations from all remaining nodes
        /// are then concatenated in node order.
        /// </summary>
        public static List<LogicBase> SelectEquations(List<AbstractLnLogic> logicLnList, LogicPreFilters preFilter)
        {
            List<AbstractLnLogic> lnLogics = SelectLnLogics(logicLnList, preFilter);
            List<LogicBase> logicBaseList = new List<LogicBase>();
            foreach (AbstractLnLogic lnLogic in lnLogics)
            {
                logicBaseList.AddRange(lnLogic.LogicInputSelection());
            }

            Func<LogicBase, bool> predicate = EquationPredicate(preFilter);
            // A null predicate means the filter has no equation-level rule, and the gathered list
            // is returned as is.
            if (object.ReferenceEquals(null, predicate) == false)
            {
                return logicBaseList.Where(predicate).ToList();
            }

            return logicBaseList;
        }

        private static Func<LogicBase, bool> EquationPredicate(LogicPreFilters preFilter)
        {
            switch (preFilter)
            {
                case LogicPreFilters.CONTROL:
                    List<string> doList = new List<string>() { "OpnCol", "ClsCol" };
                    // An exact, case-sensitive match on the parent data object name.
                    return (logicBase => { string temp = logicBase.dataAttribute.parentDoiName; return doList.Contains(temp); });
                default: return null;
            }
        }

        private static Func<AbstractLnLogic, bool> LnPredicate(LogicPreFilters preFilter)
        {
            if (preFilter == LogicPreFilters.ALL)
            {
                return (lnLogic => true);
            }
            return (lnLogic => lnTypes[preFilter].Contains(lnLogic.ln.lnType));
        } 
    }
}
