/*
 * Holds a fixed, ordered catalogue of 328 internal logic signal names and builds from it a lookup
 * from each name to a numeric index. The names are IEC 61850-style references with a bracketed
 * state suffix. A name's index is its zero-based position in the list plus 2049, so list order
 * alone sets the numbering, which runs from 2049 to 2376. Both tables are built once during static
 * initialization: the list first, then the dictionary from it. Nothing in this class changes them
 * afterwards, and callers read either the ordered names or the name-to-index map.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace MU320Configurator.Util
{
    /// <summary>
    /// All state lives in static initializers, so the first access to any member builds both
    /// tables. If building the dictionary throws, for example on a repeated name, the type fails to
    /// initialize and every later access to it throws TypeInitializationException rather than only
    /// the first.
    /// </summary>
    public static class LogicEventTables
    {
        /// <summary>
        /// First index handed out: list position 0 gets 2049 and position n gets 2049 + n, so with
        /// 328 names the last one gets 2376. Changing this value shifts the whole range by the same
        /// amount. Because it is a const, its value is compiled into any code that references it,
        /// and that code must be rebuilt to see a change.
        /// </summary>
        public const int INTERNAL_EQUATIONS_INITIAL_INDEX = 2049;

        /// <summary>
        /// The list position is the index, so order matters. Each breaker group CB01 to CB06 adds
        /// four XCBR blocks of nine states (36 names, 216 in all), and each switch group SW01 and
        /// SW02 adds eight XSWI blocks of seven states (56 names, 112 in all). For example, the
        /// first CB01/XCBR2 entry sits at position 9 and maps to 2058, and the first SW01 entry
        /// sits at position 216 and maps to 2265. Appending keeps existing indices, but inserting
        /// or removing an entry shifts every later one. Readonly guards only the reference, so
        /// later edits to the list never reach the dictionary.
        /// </summary>
        public static readonly List<string> InternalLogicIec61850Names = new List<string>
        {
			/*DND_CB01******/
			"CB01/XCBR1.EEHealth.stVal[Ok]",
			"CB01/XCBR1.EEHealth.stVal[Warning]",
			"CB01/XCBR1.EEHealth.stVal[Alarm]",
			"CB01/XCBR1.Pos.stVal[intermediate_state]",
			"CB01/XCBR1.Pos.stVal[off]",
			"CB01/XCBR1.Pos.stVal[on]",
			"CB01/XCBR1.Pos.stVal[bad_state]",
			"CB01/XCBR1.OpnCol.stVal[tmp1]",
			"CB01/XCBR1.OpnCol.stVal[tmp2]",

			"CB01/XCBR2.EEHealth.stVal[Ok]",
			"CB01/XCBR2.EEHealth.stVal[Warning]",
			"CB01/XCBR2.EEHealth.stVal[Alarm]",
			"CB01/XCBR2.Pos.stVal[intermediate_state]",
			"CB01/XCBR2.Pos.stVal[off]",
			"CB01/XCBR2.Pos.stVal[on]",
			"CB01/XCBR2.Pos.stVal[bad_state]",
			"CB01/XCBR2.OpnCol.stVal[tmp1]",
			"CB01/XCBR2.OpnCol.stVal[tmp2]",

			"CB01/XCBR3.EEHealth.stVal[Ok]",
			"CB01/XCBR3.EEHealth.stVal[Warning]",
			"CB01/XCBR3.EEHealth.stVal[Alarm]",
			"CB01/XCBR3.Pos.stVal[intermediate_state]",
			"CB01/XCBR3.Pos.stVal[off]",
			"CB01/XCBR3.Pos.stVal[on]",
			"CB01/XCBR3.Pos.stVal[bad_state]",
			"CB01/XCBR3.OpnCol.stVal[tmp1]",
			"CB01/XCBR3.OpnCol.stVal[tmp2]",

			"CB01/XCBR4.EEHealth.stVal[Ok]",
			"CB01/XCBR4.EEHealth.stVal[Warning]",
			"CB01/XCBR4.EEHealth.stVal[Alarm]",
			"CB01/XCBR4.Pos.stVal[intermediate_state]",
			"CB01/XCBR4.Pos.stVal[off]",
			"CB01/XCBR4.Pos.stVal[on]",
			"CB01/XCBR4.Pos.stVal[bad_state]",
			"CB01/XCBR4.OpnCol.stVal[tmp1]",
			"CB01/XCBR4.OpnCol.stVal[tmp2]",
 
			/*DND_CB02******/
			"CB02/XCBR1.EEHealth.stVal[Ok]",
			"CB02/XCBR1.EEHealth.stVal[Warning]",
			"CB02/XCBR1.EEHealth.stVal[Alarm]",
			"CB02/XCBR1.Pos.stVal[intermediate_state]",
			"CB02/XCBR1.Pos.stVal[off]",
			"CB02/XCBR1.Pos.stVal[on]",
			"CB02/XCBR1.Pos.stVal[bad_state]",
			"CB02/XCBR1.OpnCol.stVal[tmp1]",
			"CB02/XCBR1.OpnCol.stVal[tmp2]",

			"CB02/XCBR2.EEHealth.stVal[Ok]",
			"CB02/XCBR2.EEHealth.stVal[Warning]",
			"CB02/XCBR2.EEHealth.stVal[Alarm]",
			"CB02/XCBR2.Pos.stVal[intermediate_state]",
			"CB02/XCBR2.Pos.stVal[off]",
			"CB02/XCBR2.Pos.stVal[on]",
			"CB02/XCBR2.Pos.stVal[bad_state]",
			"CB02/XCBR2.OpnCol.stVal[tmp1]",
			"CB02/XCBR2.OpnCol.stVal[tmp2]",

			"CB02/XCBR3.EEHealth.stVal[Ok]",
			"CB02/XCBR3.EEHealth.stVal[Warning]",
			"CB02/XCBR3.EEHealth.stVal[Alarm]",
			"CB02/XCBR3.Pos.stVal[intermediate_state]",
			"CB02/XCBR3.Pos.stVal[off]",
			"CB02/XCBR3.Pos.stVal[on]",
			"CB02/XCBR3.Pos.stVal[bad_state]",
			"CB02/XCBR3.OpnCol.stVal[tmp1]",
			"CB02/XCBR3.OpnCol.stVal[tmp2]",

			"CB02/XCBR4.EEHealth.stVal[Ok]",
			"CB02/XCBR4.EEHealth.stVal[Warning]",
			"CB02/XCBR4.EEHealth.stVal[Alarm]",
			"CB02/XCBR4.Pos.stVal[intermediate_state]",
			"CB02/XCBR4.Pos.stVal[off]",
			"CB02/XCBR4.Pos.stVal[on]",
			"CB02/XCBR4.Pos.stVal[bad_state]",
			"CB02/XCBR4.OpnCol.stVal[tmp1]",
			"CB02/XCBR4.OpnCol.stVal[tmp2]",
 
			/*DND_CB03******/
			"CB03/XCBR1.EEHealth.stVal[Ok]",
			"CB03/XCBR1.EEHealth.stVal[Warning]",
			"CB03/XCBR1.EEHealth.stVal[Alarm]",
			"CB03/XCBR1.Pos.stVal[intermediate_state]",
			"CB03/XCBR1.Pos.stVal[off]",
			"CB03/XCBR1.Pos.stVal[on]",
			"CB03/XCBR1.Pos.stVal[bad_state]",
			"CB03/XCBR1.OpnCol.stVal[tmp1]",
        	"CB03/XCBR1.OpnCol.stVal[tmp2]",

			"CB03/XCBR2.EEHealth.stVal[Ok]",
			"CB03/XCBR2.EEHealth.stVal[Warning]",
			"CB03/XCBR2.EEHealth.stVal[Alarm]",
			"CB03/XCBR2.Pos.stVal[intermediate_state]",
			"CB03/XCBR2.Pos.stVal[off]",
			"CB03/XCBR2.Pos.stVal[on]",
			"CB03/XCBR2.Pos.stVal[bad_state]",
			"CB03/XCBR2.OpnCol.stVal[tmp1]",
			"CB03/XCBR2.OpnCol.stVal[tmp2]",

			"CB03/XCBR3.EEHealth.stVal[Ok]",
			"CB03/XCBR3.EEHealth.stVal[Warning]",
			"CB03/XCBR3.EEHealth.stVal[Alarm]",
			"CB03/XCBR3.Pos.stVal[intermediate_state]",
			"CB03/XCBR3.Pos.stVal[off]",
			"CB03/XCBR3.Pos.stVal[on]",
			"CB03/XCBR3.Pos.stVal[bad_state]",
			"CB03/XCBR3.OpnCol.stVal[tmp1]",
			"CB03/XCBR3.OpnCol.stVal[tmp2]",

			"CB03/XCBR4.EEHealth.stVal[Ok]",
			"CB03/XCBR4.EEHealth.stVal[Warning]",
			"CB03/XCBR4.EEHealth.stVal[Alarm]",
			"CB03/XCBR4.Pos.stVal[intermediate_state]",
			"CB03/XCBR4.Pos.stVal[off]",
			"CB03/XCBR4.Pos.stVal[on]",
			"CB03/XCBR4.Pos.stVal[bad_state]",
			"CB03/XCBR4.OpnCol.stVal[tmp1]",
			"CB03/XCBR4.OpnCol.stVal[tmp2]",
 
			/*DND_CB04******/
			"CB04/XCBR1.EEHealth.stVal[Ok]",
			"CB04/XCBR1.EEHealth.stVal[Warning]",
			"CB04/XCBR1.EEHealth.stVal[Alarm]",
			"CB04/XCBR1.Pos.stVal[intermediate_state]",
			"CB04/XCBR1.Pos.stVal[off]",
			"CB04/XCBR1.Pos.stVal[on]",
			"CB04/XCBR1.Pos.stVal[bad_state]",
			"CB04/XCBR1.OpnCol.stVal[tmp1]",
			"CB04/XCBR1.OpnCol.stVal[tmp2]",

			"CB04/XCBR2.EEHealth.stVal[Ok]",
			"CB04/XCBR2.EEHealth.stVal[Warning]",
			"CB04/XCBR2.EEHealth.stVal[Alarm]",
			"CB04/XCBR2.Pos.stVal[intermediate_state]",
			"CB04/XCBR2.Pos.stVal[off]",
			"CB04/XCBR2.Pos.stVal[on]",
			"CB04/XCBR2.Pos.stVal[bad_state]",
			"CB04/XCBR2.OpnCol.stVal[tmp1]",
			"CB04/XCBR2.OpnCol.stVal[tmp2]",

			"CB04/XCBR3.EEHealth.stVal[Ok]",
			"CB04/XCBR3.EEHealth.stVal[Warning]",
			"CB04/XCBR3.EEHealth.stVal[Alarm]",
			"CB04/XCBR3.Pos.stVal[intermediate_state]",
			"CB04/XCBR3.Pos.stVal[off]",
			"CB04/XCBR3.Pos.stVal[on]",
			"CB04/XCBR3.Pos.stVal[bad_state]",
			"CB04/XCBR3.OpnCol.stVal[tmp1]",
			"CB04/XCBR3.OpnCol.stVal[tmp2]",

			"CB04/XCBR4.EEHealth.stVal[Ok]",
			"CB04/XCBR4.EEHealth.stVal[Warning]",
			"CB04/XCBR4.EEHealth.stVal[Alarm]",
			"CB04/XCBR4.Pos.stVal[intermediate_state]",
			"CB04/XCBR4.Pos.stVal[off]",
			"CB04/XCBR4.Pos.stVal[on]",
			"CB04/XCBR4.Pos.stVal[bad_state]",
			"CB04/XCBR4.OpnCol.stVal[tmp1]",
			"CB04/XCBR4.OpnCol.stVal[tmp2]",
 
			/*DND_CB05******/
			"CB05/XCBR1.EEHealth.stVal[Ok]",
			"CB05/XCBR1.EEHealth.stVal[Warning]",
			"CB05/XCBR1.EEHealth.stVal[Alarm]",
			"CB05/XCBR1.Pos.stVal[intermediate_state]",
			"CB05/XCBR1.Pos.stVal[off]",
			"CB05/XCBR1.Pos.stVal[on]",
			"CB05/XCBR1.Pos.stVal[bad_state]",
			"CB05/XCBR1.OpnCol.stVal[tmp1]",
			"CB05/XCBR1.OpnCol.stVal[tmp2]",

			"CB05/XCBR2.EEHealth.stVal[Ok]",
			"CB05/XCBR2.EEHealth.stVal[Warning]",
			"CB05/XCBR2.EEHealth.stVal[Alarm]",
			"CB05/XCBR2.Pos.stVal[intermediate_state]",
			"CB05/XCBR2.Pos.stVal[off]",
			"CB05/XCBR2.Pos.stVal[on]",
			"CB05/XCBR2.Pos.stVal[bad_state]",
			"CB05/XCBR2.OpnCol.stVal[tmp1]",
			"CB05/XCBR2.OpnCol.stVal[tmp2]",

			"CB05/XCBR3.EEHealth.stVal[Ok]",
			"CB05/XCBR3.EEHealth.stVal[Warning]",
			"CB05/XCBR3.EEHealth.stVal[Alarm]",
			"CB05/XCBR3.Pos.stVal[intermediate_state]",
			"CB05/XCBR3.Pos.stVal[off]",
			"CB05/XCBR3.Pos.stVal[on]",
			"CB05/XCBR3.Pos.stVal[bad_state]",
			"CB05/XCBR3.OpnCol.stVal[tmp1]",
			"CB05/XCBR3.OpnCol.stVal[tmp2]",

			"CB05/XCBR4.EEHealth.stVal[Ok]",
			"CB05/XCBR4.EEHealth.stVal[Warning]",
			"CB05/XCBR4.EEHealth.stVal[Alarm]",
			"CB05/XCBR4.Pos.stVal[intermediate_state]",
			"CB05/XCBR4.Pos.stVal[off]",
			"CB05/XCBR4.Pos.stVal[on]",
			"CB05/XCBR4.Pos.stVal[bad_state]",
			"CB05/XCBR4.OpnCol.stVal[tmp1]",
        	"CB05/XCBR4.OpnCol.stVal[tmp2]",
 
			/*DND_CB06******/
			"CB06/XCBR1.EEHealth.stVal[Ok]",
			"CB06/XCBR1.EEHealth.stVal[Warning]",
			"CB06/XCBR1.EEHealth.stVal[Alarm]",
			"CB06/XCBR1.Pos.stVal[intermediate_state]",
			"CB06/XCBR1.Pos.stVal[off]",
			"CB06/XCBR1.Pos.stVal[on]",
			"CB06/XCBR1.Pos.stVal[bad_state]",
			"CB06/XCBR1.OpnCol.stVal[tmp1]",
			"CB06/XCBR1.OpnCol.stVal[tmp2]",

			"CB06/XCBR2.EEHealth.stVal[Ok]",
			"CB06/XCBR2.EEHealth.stVal[Warning]",
			"CB06/XCBR2.EEHealth.stVal[Alarm]",
			"CB06/XCBR2.Pos.stVal[intermediate_state]",
			"CB06/XCBR2.Pos.stVal[off]",
			"CB06/XCBR2.Pos.stVal[on]",
			"CB06/XCBR2.Pos.stVal[bad_state]",
			"CB06/XCBR2.OpnCol.stVal[tmp1]",
			"CB06/XCBR2.OpnCol.stVal[tmp2]",

			"CB06/XCBR3.EEHealth.stVal[Ok]",
			"CB06/XCBR3.EEHealth.stVal[Warning]",
			"CB06/XCBR3.EEHealth.stVal[Alarm]",
			"CB06/XCBR3.Pos.stVal[intermediate_state]",
			"CB06/XCBR3.Pos.stVal[off]",
			"CB06/XCBR3.Pos.stVal[on]",
			"CB06/XCBR3.Pos.stVal[bad_state]",
			"CB06/XCBR3.OpnCol.stVal[tmp1]",
			"CB06/XCBR3.OpnCol.stVal[tmp2]",

			"CB06/XCBR4.EEHealth.stVal[Ok]",
			"CB06/XCBR4.EEHealth.stVal[Warning]",
			"CB06/XCBR4.EEHealth.stVal[Alarm]",
			"CB06/XCBR4.Pos.stVal[intermediate_state]",
			"CB06/XCBR4.Pos.stVal[off]",
			"CB06/XCBR4.Pos.stVal[on]",
			"CB06/XCBR4.Pos.stVal[bad_state]",
			"CB06/XCBR4.OpnCol.stVal[tmp1]",
			"CB06/XCBR4.OpnCol.stVal[tmp2]",
  
			/*DND_SW01*******/
			"SW01/XSWI1.EEHealth.stVal[Ok]",
			"SW01/XSWI1.EEHealth.stVal[Warning]",
			"SW01/XSWI1.EEHealth.stVal[Alarm]",
			"SW01/XSWI1.Pos.stVal[intermediate_state]",
			"SW01/XSWI1.Pos.stVal[off]",
			"SW01/XSWI1.Pos.stVal[on]",
			"SW01/XSWI1.Pos.stVal[bad_state]",

			"SW01/XSWI2.EEHealth.stVal[Ok]",
			"SW01/XSWI2.EEHealth.stVal[Warning]",
			"SW01/XSWI2.EEHealth.stVal[Alarm]",
			"SW01/XSWI2.Pos.stVal[intermediate_state]",
			"SW01/XSWI2.Pos.stVal[off]",
			"SW01/XSWI2.Pos.stVal[on]",
			"SW01/XSWI2.Pos.stVal[bad_state]",

			"SW01/XSWI3.EEHealth.stVal[Ok]",
			"SW01/XSWI3.EEHealth.stVal[Warning]",
			"SW01/XSWI3.EEHealth.stVal[Alarm]",
			"SW01/XSWI3.Pos.stVal[intermediate_state]",
			"SW01/XSWI3.Pos.stVal[off]",
			"SW01/XSWI3.Pos.stVal[on]",
			"SW01/XSWI3.Pos.stVal[bad_state]",

			"SW01/XSWI4.EEHealth.stVal[Ok]",
			"SW01/XSWI4.EEHealth.stVal[Warning]",
			"SW01/XSWI4.EEHealth.stVal[Alarm]",
			"SW01/XSWI4.Pos.stVal[intermediate_state]",
			"SW01/XSWI4.Pos.stVal[off]",
			"SW01/XSWI4.Pos.stVal[on]",
			"SW01/XSWI4.Pos.stVal[bad_state]",

			"SW01/XSWI5.EEHealth.stVal[Ok]",
			"SW01/XSWI5.EEHealth.stVal[Warning]",
			"SW01/XSWI5.EEHealth.stVal[Alarm]",
			"SW01/XSWI5.Pos.stVal[intermediate_state]",
			"SW01/XSWI5.Pos.stVal[off]",
			"SW01/XSWI5.Pos.stVal[on]",
			"SW01/XSWI5.Pos.stVal[bad_state]",

			"SW01/XSWI6.EEHealth.stVal[Ok]",
			"SW01/XSWI6.EEHealth.stVal[Warning]",
			"SW01/XSWI6.EEHealth.stVal[Alarm]",
			"SW01/XSWI6.Pos.stVal[intermediate_state]",
			"SW01/XSWI6.Pos.stVal[off]",
			"SW01/XSWI6.Pos.stVal[on]",
			"SW01/XSWI6.Pos.stVal[bad_state]",

			"SW01/XSWI7.EEHealth.stVal[Ok]",
			"SW01/XSWI7.EEHealth.stVal[Warning]",
			"SW01/XSWI7.EEHealth.stVal[Alarm]",
			"SW01/XSWI7.Pos.stVal[intermediate_state]",
			"SW01/XSWI7.Pos.stVal[off]",
			"SW01/XSWI7.Pos.stVal[on]",
			"SW01/XSWI7.Pos.stVal[bad_state]",

			"SW01/XSWI8.EEHealth.stVal[Ok]",
			"SW01/XSWI8.EEHealth.stVal[Warning]",
			"SW01/XSWI8.EEHealth.stVal[Alarm]",
			"SW01/XSWI8.Pos.stVal[intermediate_state]",
			"SW01/XSWI8.Pos.stVal[off]",
			"SW01/XSWI8.Pos.stVal[on]",
			"SW01/XSWI8.Pos.stVal[bad_state]",
  
			/*DND_SW02*******/
			"SW02/XSWI1.EEHealth.stVal[Ok]",
			"SW02/XSWI1.EEHealth.stVal[Warning]",
			"SW02/XSWI1.EEHealth.stVal[Alarm]",
			"SW02/XSWI1.Pos.stVal[intermediate_state]",
			"SW02/XSWI1.Pos.stVal[off]",
			"SW02/XSWI1.Pos.stVal[on]",
			"SW02/XSWI1.Pos.stVal[bad_state]",

			"SW02/XSWI2.EEHealth.stVal[Ok]",
			"SW02/XSWI2.EEHealth.stVal[Warning]",
			"SW02/XSWI2.EEHealth.stVal[Alarm]",
			"SW02/XSWI2.Pos.stVal[intermediate_state]",
			"SW02/XSWI2.Pos.stVal[off]",
			"SW02/XSWI2.Pos.stVal[on]",
			"SW02/XSWI2.Pos.stVal[bad_state]",

			"SW02/XSWI3.EEHealth.stVal[Ok]",
			"SW02/XSWI3.EEHealth.stVal[Warning]",
			"SW02/XSWI3.EEHealth.stVal[Alarm]",
			"SW02/XSWI3.Pos.stVal[intermediate_state]",
			"SW02/XSWI3.Pos.stVal[off]",
			"SW02/XSWI3.Pos.stVal[on]",
			"SW02/XSWI3.Pos.stVal[bad_state]",

			"SW02/XSWI4.EEHealth.stVal[Ok]",
			"SW02/XSWI4.EEHealth.stVal[Warning]",
			"SW02/XSWI4.EEHealth.stVal[Alarm]",
			"SW02/XSWI4.Pos.stVal[intermediate_state]",
			"SW02/XSWI4.Pos.stVal[off]",
			"SW02/XSWI4.Pos.stVal[on]",
			"SW02/XSWI4.Pos.stVal[bad_state]",

			"SW02/XSWI5.EEHealth.stVal[Ok]",
			"SW02/XSWI5.EEHealth.stVal[Warning]",
			"SW02/XSWI5.EEHealth.stVal[Alarm]",
			"SW02/XSWI5.Pos.stVal[intermediate_state]",
			"SW02/XSWI5.Pos.stVal[off]",
			"SW02/XSWI5.Pos.stVal[on]",
			"SW02/XSWI5.Pos.stVal[bad_state]",

			"SW02/XSWI6.EEHealth.stVal[Ok]",
			"SW02/XSWI6.EEHealth.stVal[Warning]",
			"SW02/XSWI6.EEHealth.stVal[Alarm]",
			"SW02/XSWI6.Pos.stVal[intermediate_state]",
			"SW02/XSWI6.Pos.stVal[off]",
			"SW02/XSWI6.Pos.stVal[on]",
			"SW02/XSWI6.Pos.stVal[bad_state]",

			"SW02/XSWI7.EEHealth.stVal[Ok]",
			"SW02/XSWI7.EEHealth.stVal[Warning]",
			"SW02/XSWI7.EEHealth.stVal[Alarm]",
			"SW02/XSWI7.Pos.stVal[intermediate_state]",
			"SW02/XSWI7.Pos.stVal[off]",
			"SW02/XSWI7.Pos.stVal[on]",
			"SW02/XSWI7.Pos.stVal[bad_state]",

			"SW02/XSWI8.EEHealth.stVal[Ok]",
			"SW02/XSWI8.EEHealth.stVal[Warning]",
			"SW02/XSWI8.EEHealth.stVal[Alarm]",
			"SW02/XSWI8.Pos.stVal[intermediate_state]",
			"SW02/XSWI8.Pos.stVal[off]",
			"SW02/XSWI8.Pos.stVal[on]",
			"SW02/XSWI8.Pos.stVal[bad_state]"

		};

        /// <summary>
        /// This field must stay below the list because static field initializers run in declaration
        /// order; placed above, it would read the list before it is assigned and initialization
        /// would fail. Enumerable.Range(2049, Count) yields exactly Count consecutive ints, so Zip
        /// gives every name exactly one index with none left over. ToDictionary throws
        /// ArgumentException if a name appears twice, so names must stay unique. The uint cast
        /// cannot wrap because every value is positive. Keys use default case-sensitive ordinal
        /// string equality, so "stVal[ok]" would not find "stVal[Ok]".
        /// </summary>
        public static readonly Dictionary<string, uint> InternalLogicIec61850NameToIndex = InternalLogicIec61850Names
            .Zip(Enumerable.Range(INTERNAL_EQUATIONS_INITIAL_INDEX, InternalLogicIec61850Names.Count).ToList(), (k, v) => new { k, v })
            .ToDictionary(x => x.k, x => (uint)x.v);
    }
}
