using System;
using System.Collections.Generic;
using System.Linq;
using Components.Logic.Model;
using Components.Logic.Objects;
using Components.Logic.Parser;
using NLog;

namespace Components.Logic.Model {
    /// <summary>
    /// Holds the logic of every LN in LnList. Loading always rebuilds the default equations first
    /// and then overwrites the defaults that match a parsed equation. Saving writes all equations
    /// back as one PROGRAM ... END_PROGRAM text.
    /// </summary>
    public
    abstract class AbstractLogic {
        #region Logger
        /// <summary>
        /// The Logger
        /// </summary>
        private static Logger logger = LogManager.GetLogger("Components.Logic.Model.AbstractLogic");
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the LN Definition LN List
        /// </summary>        
        public List<AbstractLnLogic> LnList { get; private set; }

        /// <summary>
        /// Gets or sets file name
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// Gets or sets private logic data
        /// </summary>
        private global::IEC61850.SCL.tPrivate data;

        /// <summary>
        /// The SCL object the logic belongs to
        /// </summary>
        protected OpenSCL.Object sclObject;
        
        /// <summary>
        /// Written right after "PROGRAM" in the header. Save() to the private section uses whatever
        /// value it holds at that moment; a null value gives "PROGRAM " followed directly by the
        /// newline.
        /// </summary>
        public string Hash { get; set; }

        /// <summary>
        /// Gets the first internal index used by the parser
        /// </summary>
        public abstract uint? FirstInternalIndex { get; }

        /// <summary>
        /// Reloads the default equations of the logic
        /// </summary>
        public abstract void ReloadDefaultEquations();

        #endregion

        #region Constructors  
        /// <summary>
        /// LnList starts empty. The parser bases and the matched defaults come only from what
        /// ReloadDefaultEquations adds to it.
        /// </summary>
        public AbstractLogic() {
            LnList = new List<AbstractLnLogic>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractLogic"/> class.
        /// </summary>
        /// <param name="filename">Logic file</param>
        public AbstractLogic(string filename, OpenSCL.Object sclObject) : this() {
            // Assigned before Load because Load calls the derived ReloadDefaultEquations. That
            // override runs before the derived constructor body, so derived fields set there are
            // not yet initialised.
            this.sclObject = sclObject;
                Load(filename);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractLogic"/> class.
        /// </summary>
        /// <param name="data">Logic private section</param>
        public AbstractLogic(global::IEC61850.SCL.tPrivate data, OpenSCL.Object sclObject) : this()
        {
            this.sclObject = sclObject;
            Load(data);
        }
                        
        /// <summary>
        /// Logic equation Assingment, used by load assigning LogicEquation from the LN Logic to the ones obtained from the asigned file
        /// </summary>
        /// <typeparam name="T">Logic equation type obtained from the LN</typeparam>
        /// <typeparam name="U">Logic equation type read from the logic file</typeparam>
        /// <param name="fileEquations">List of Logic equations obtained from the file</param>
        /// <param name="assignmentAction">Action to execute to assing every parameter</param>
        private void Assignment<T, U>(List<LogicEquation> fileEquations, Action<T, U> assignmentAction) where T : LogicEquation where U : LogicEquation {
            // Defaults are read once per pass. A file equation with no equal default is dropped.
            // If several file equations equal the same default, the last one wins.
            var defaultEquations = LogicEquations().OfType<T>().ToList();
            foreach (LogicEquation fileEq in fileEquations)
                if (fileEq is U) {
                    //Find the element of the same type as default
                    T defaultEq = defaultEquations.FirstOrDefault(obj => obj.Equals(fileEq));
                    // Null means no default of type T equals this file equation.
                    if (!object.ReferenceEquals(null, defaultEq))  //If found a equal equation on default Logic initialize it
                        assignmentAction(defaultEq, fileEq as U);
                }
        }
        #endregion

        #region Assignment Actions
        /// <summary>
        /// Copies the elements and operators of an association equation
        /// </summary>
        private static Action<AssociationLogicEquation, AssociationLogicEquation> associationAssignmentAction =
            (defaultEq, fileEq) => {
                defaultEq.LogicElements = fileEq.LogicElements;
                defaultEq.LogicOperators = fileEq.LogicOperators;
            };

        /// <summary>
        /// Copies a timer equation, creating a new timer when the file equation has none
        /// </summary>
        private static Action<TimerAssociationLogicEquation, AssociationLogicEquation> timerAssignmentAction =
            (defaultTimer, fileEq) => {
                // If the file holds a plain association for a timer equation, its elements are
                // kept and the timer is replaced with a new TimerObject.
                associationAssignmentAction(defaultTimer, fileEq);
                TimerAssociationLogicEquation fileTimer = fileEq as TimerAssociationLogicEquation;
                defaultTimer.timer = object.ReferenceEquals(null, fileTimer) ? new TimerObject() : fileTimer.timer;
            };

        /// <summary>
        /// Copies a latch equation, or a plain equation as latch set input when the latch is disabled
        /// </summary>
        private static Action<LatchLogicEquation, LogicEquation> latchAssignmentAction =
            (defaultLatch, fileEq) => {
                // The latch is enabled only when the file equation is itself a latch.
                defaultLatch.isLatchEnabled = fileEq is LatchLogicEquation;
                if (defaultLatch.isLatchEnabled) {
                    LatchLogicEquation fileLatch = fileEq as LatchLogicEquation;
                    defaultLatch.SetLatchSet(fileLatch.GetLatchSet());
                    defaultLatch.SetLatchReset(fileLatch.GetLatchReset());
                    defaultLatch.SetLatchSetOperators(fileLatch.GetLatchSetOperators());
                } else {
                    // With the latch disabled, the file equation becomes the set input and the
                    // reset input is emptied. Operators are taken from the file equation even when
                    // it is not an association and the set list is empty.
                    List<LogicElement> latchSet = fileEq is AssociationLogicEquation ? fileEq.LogicElements : new List<LogicElement>();
                    defaultLatch.SetLatchSet(latchSet);
                    defaultLatch.SetLatchReset(new List<LogicElement>());
                    defaultLatch.SetLatchSetOperators(fileEq.LogicOperators);
                }
            };

        /// <summary>
        /// Copies the equation of a logic output
        /// </summary>
        private static Action<LogicOutput, LogicOutput> logicOutputAssignmentAction =
            (defaultEq, fileEq) => {
                defaultEq.SetLogicEquation(fileEq);
            };
        #endregion

        #region Load
        /// <summary>
        /// Loads the logic file
        /// </summary>
        public void Load() {
            Load(FileName);
        }

        /// <summary>
        /// Loads the specified logic file
        /// </summary>
        /// <param name="filename">Logic file name</param>
        public void Load(string filename) {
            List<LogicEquation> equationsList;
            try {
                // Cleared and rebuilt before anything else, so a missing or unreadable file leaves
                // the defaults, not the previous contents.
                LnList.Clear();
                //Initialize Defaults
                ReloadDefaultEquations();
                // Set even when the file does not exist, so a later Load() retries the same path.
                FileName = filename;
                // A missing file is not an error; the defaults stay as loaded.
                if (!System.IO.File.Exists(FileName)) return;
                // File reading
                string fileText = string.Empty;
                using (System.IO.StreamReader sr = new System.IO.StreamReader(filename)) {
                    fileText = sr.ReadToEnd();
                }
                //Parse the file
                LogicParser parser = new LogicParser(LogicBases());
                equationsList = parser.Parse(fileText, FirstInternalIndex);
            } catch (Exception exc) {                
                string msg = string.Format("Logic file {0} could not be read", FileName);
                logger.ErrorException(msg, exc);
                return;
            }
            //Fill initialized defaults with the values in the file
            //If an equation was modified
            Assignment<AssociationLogicEquation, AssociationLogicEquation>(equationsList, associationAssignmentAction);

            //If a timer was modified
            Assignment<TimerAssociationLogicEquation, AssociationLogicEquation>(equationsList, timerAssignmentAction);

            //If a Latch was modified
            Assignment<LatchLogicEquation, LogicEquation>(equationsList, latchAssignmentAction);

            //If an Output was modified
            Assignment<LogicOutput, LogicOutput>(equationsList, logicOutputAssignmentAction);
        }
                       
        /// <summary>
        /// Loads the source from private section
        /// </summary>
        public void Load(global::IEC61850.SCL.tPrivate data) {
            string msg0 = "Unable to load data from LOGIC private section";
            try {
                // Kept even when null or empty. Save() later writes into this same section, or
                // only logs when it has no element.
                this.data = data;
                LnList.Clear();
                //Initialize Defaults
                ReloadDefaultEquations();
                //No content check
                if( data == null || data.Any == null || data.Any.Length == 0)
                {
                    logger.Info(string.Format("{0}: [section not found].", msg0));
                    return;
                }
                // A value starting with "empty" after trimming means no stored equations; it is
                // neither decompressed nor parsed.
                if (!data.Any[0].Value.Trim().StartsWith("empty"))
                {
                    string fileCode = Components.Base.Util.CompressManager.Decompress(data.Any[0].Value);
                    //Parse the file
                    LogicParser parser = new LogicParser(LogicBases());
                    List<LogicEquation> equationsList = parser.Parse(fileCode, FirstInternalIndex);
                    //Fill initialized defaults with the values in the file
                    //If an equation was modified
                    Assignment<AssociationLogicEquation, AssociationLogicEquation>(equationsList, associationAssignmentAction);

                    //If a timer was modified
                    Assignment<TimerAssociationLogicEquation, AssociationLogicEquation>(equationsList, timerAssignmentAction);

                    //If a Latch was modified
                    Assignment<LatchLogicEquation, LogicEquation>(equationsList, latchAssignmentAction);

                    //If an Output was modified
                    Assignment<LogicOutput, LogicOutput>(equationsList, logicOutputAssignmentAction);
                }
            } catch (Exception exc) {
                // Unlike the file overload, failures in the assignment passes are also caught
                // here. Defaults that were already assigned keep their new values.
                logger.ErrorException(string.Format("{0}: [{1}]", msg0, exc.Message), exc);
            }
        }

        #region List of items Getters
        /// <summary>
        /// Returns list of Logical Bases
        /// </summary>
        /// <returns></returns>
        private List<LogicBase> LogicBases()
        {
            List<LogicBase> list = new List<LogicBase>();
            foreach (AbstractLnLogic LN in LnList)
            { 
                list.AddRange(LN.LogicBases());
            }
            return list;
        }
        
        /// <summary>
        /// Returns list of Logical Equations
        /// </summary>
        /// <returns></returns>
        private List<LogicEquation> LogicEquations()
        {
            List<LogicEquation> list = new List<LogicEquation>();
            foreach (AbstractLnLogic LN in LnList)
            {
                list.AddRange(LN.LogicEquations());
            }
            return list;
        }
        #endregion
        #endregion

        #region Save
        /// <summary>
        /// Saves the logic into private section
        /// </summary>
        /// <returns>True=yes, False=no</returns>
        public bool Save() {
            string msg0 = "Unable to save data in the LOGIC private section";
            try {
                // Without a section that has at least one element nothing is written, and the
                // method still returns true.
                if( data != null && data.Any != null && data.Any.Length > 0) {
                    string serialized = Serialize();
                    if (serialized.Length == 0) return false;
                    data.Any[0].Value = Components.Base.Util.CompressManager.Compress(serialized);
                } else
                    logger.Info(string.Format("{0}: [section not found].", msg0));

            } catch (Exception exc) {
                logger.ErrorException(string.Format("{0}: [{1}]", msg0, exc.Message), exc);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saves the content of the logic into a file
        /// </summary>
        /// <param name="filename">Logic file name</param>
        /// <param name="hash">Hash written in the program header</param>
        /// <returns>True=yes, False=no</returns>
        public bool Save(string filename, string hash) {
            // Set before writing, so they change even when the write fails.
            FileName = filename;
            Hash = hash;
            string serialized = Serialize();
            if (serialized.Length == 0) return false;
            // Errors from opening the file are outside the try and reach the caller; only write
            // errors give false.
            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(filename))
                try {
                    sw.Write(serialized);
                    return true;
                } catch { }
            return false;
        }
        #endregion

        #region Serialize
        /// <summary>
        /// Returns a list of references to the serializable Logic Elements
        /// </summary>
        private List<ILogicSerializer> SerializableEquations() {
            List<ILogicSerializer> serializerList = new List<ILogicSerializer>();
            foreach (AbstractLnLogic LN in LnList) {
                var query = from logicBase in LN.Equations
                            where logicBase is ILogicSerializer
                            select logicBase;
                serializerList.AddRange(query.Cast<ILogicSerializer>());
            }            
            // Ranks TwoBitLogicBase first, then AssociationLogicEquation, then any other
            // LogicEquation, then the rest. Items of the same rank compare equal. List.Sort is not
            // stable, so order within a rank does not follow LnList order.
            serializerList.Sort(delegate(ILogicSerializer x, ILogicSerializer y) {
                return
                 x.GetType().Name == y.GetType().Name
                 ? 0
                 : x is TwoBitLogicBase ? (y is TwoBitLogicBase ? 0 : -1)
                 : y is TwoBitLogicBase ? 1
                 : x is AssociationLogicEquation ? (y is AssociationLogicEquation ? 0 : -1)
                 : y is AssociationLogicEquation ? 1
                 : x is LogicEquation ? (y is LogicEquation ? 0 : -1)
                 : y is LogicEquation ? 1
                 : 0;
            });

            return serializerList;
        }

        /// <summary>
        /// Returns the serialized Logical Equations in each LN
        /// </summary>
        public string Serialize() {
            try {
                var serializableList = SerializableEquations();
                
                List<string> varDefinitions = new List<string>();
                List<string> staments = new List<string>();
                string doubleTab = string.Format("{0}{0}", "\t");
                // Output statements are collected in a second loop, so they always follow every
                // ordinary statement regardless of the sort.
                foreach (ILogicSerializer logicSerializer in serializableList) {
                    varDefinitions.AddRange(logicSerializer.VariablesDefinition());
                    staments.AddRange(logicSerializer.Statements());
                }
                foreach (ILogicSerializer logicSerializer in serializableList) {
                    staments.AddRange(logicSerializer.OutputStatements());
                }
                // Definitions shared by several equations are emitted once.
                varDefinitions = varDefinitions.Distinct().ToList();
                varDefinitions = varDefinitions.ConvertAll<string>(input => doubleTab + input).ToList<string>();
                staments = staments.ConvertAll<string>(input => "\t" + input).ToList<string>();
                              
                //Header +""+ variablesDefinitions + statements + tail
                //Header cannot have any indentation spaces, else the output logic parser does not reconize it.
                
                string structuredLogic = string.Format(
                    "{0} {1}{2}{3}{4}{2}{5}{2}{3}{6}{2}{7}{2}{8}",
                    "PROGRAM", Hash, "\n", "\t", "VAR",
                    string.Join("\n", varDefinitions),
                    "END_VAR",
                    string.Join("\n", staments), "END_PROGRAM");

                return structuredLogic;
            } catch (Exception exc) {
                // Any failure yields an empty string, which the Save methods treat as a failure.
                logger.ErrorException("Unable to serialize a Structured Logic", exc);
            }
            return string.Empty;
        }
        #endregion
    }
}
