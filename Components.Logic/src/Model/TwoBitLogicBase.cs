/*
 * Models a logic block built from two input equations that share one data attribute, plus an
 * ordered list of internal equations. Statement, output-statement and variable-definition text is
 * gathered from input1, then input2, then each internal equation in list order. Two blocks are
 * equal when their runtime types match, their inputs match, the attribute full names match and
 * their internal equations match pairwise in order. The hash code comes from the joined statement
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Components.IEC61850.Base;

namespace Components.Logic.Model
{
     public abstract class TwoBitLogicBase : ILogicBase, IEquatable<ILogicBase>, ILogicSerializer
     {
          public AssociationLogicEquation input1;
          public AssociationLogicEquation input2;
          public List<InternalLogicEquation> internalEquations;
          private DABase dataAttribute;

          /// <summary>
          /// Two null operands are equal; otherwise this defers to Equals(object), so operands of
          /// different runtime types never compare equal.
          /// </summary>
          public static bool operator ==(TwoBitLogicBase x, TwoBitLogicBase y)
          {
               if (ReferenceEquals(null, x) && ReferenceEquals(null, y))
                    return true;
               return !ReferenceEquals(null, x) && x.Equals((object)y);
          }

          public static bool operator !=(TwoBitLogicBase x, TwoBitLogicBase y)
          {
               return !(x == y);
          }

          public string IEC61850Name
          {
               get { return dataAttribute.fullName; }
          }

          /// <summary>
          /// Builds a fresh list on each access in a fixed order (input1, input2, internals), so
          /// all three text-generating methods emit their parts in the same sequence.
          /// </summary>
          private List<ILogicSerializer> Equations
          {
               get
               {
                    List<ILogicSerializer> equations = new List<ILogicSerializer>() { input1, input2 };
                    equations.AddRange(internalEquations.Cast<ILogicSerializer>());
                    return equations;
               }
          }

          public TwoBitLogicBase(DABase dataAttribute, string Input1NameSuffix, string Input2NameSuffix)
          {
               this.dataAttribute = dataAttribute;
               // The same attribute is passed to both inputs; they differ only by their name
               // suffix and by index 0 or 1.
               input1 = new AssociationLogicEquation(this.dataAttribute, Input1NameSuffix, 0);
               input2 = new AssociationLogicEquation(this.dataAttribute, Input2NameSuffix, 1);
               internalEquations = new List<InternalLogicEquation>();
          }
          public bool Equals(TwoBitLogicBase other)
          {
               if (ReferenceEquals(null, other)) return false;

               // The counts are compared first, so the loop below can index
               // other.internalEquations without going out of range.
               bool equationsAreEqual = ((LogicBase)input1 == (LogicBase)other.input1) && 
                                        ((LogicBase)input2 == (LogicBase)other.input2) &&
                                        dataAttribute.fullName == other.dataAttribute.fullName &&
                                        internalEquations.Count == other.internalEquations.Count;
               // Exits at the first mismatch; order matters, so the same equations in a different
               // order are unequal.
               for (int i = 0; i < internalEquations.Count && equationsAreEqual != false; i++)
               {
                    equationsAreEqual = (LogicBase)internalEquations[i] == (LogicBase)other.internalEquations[i];
               }
               return equationsAreEqual;
          }


          public override bool Equals(object obj)
          {
               if (ReferenceEquals(this, obj)) return true;
               if (ReferenceEquals(null, obj)) return false;
               // Requires identical runtime types, so two different subclasses with the same
               // fields never compare equal.
               if (obj.GetType() != GetType()) return false;
               return Equals(obj as TwoBitLogicBase);
          }

          public override int GetHashCode()
          {
               // Joins the statements with dashes before hashing; for example, statements "a" and
               // "b" hash as the string "a-b".
               return string.Join("-", Statements()).GetHashCode();
          }

          public bool Equals(ILogicBase other)
          {
               return this.Equals((object)other);
          }

          /// <summary>
          /// Returns only the two inputs, unlike ToLogicBase, which also appends the internal
          /// equations.
          /// </summary>
          public List<LogicEquation> LogicEquations()
          {
               return new List<LogicEquation>() { input1, input2 };
          }

          public List<LogicBase> ToLogicBase()
          {
               var block = new List<LogicBase>() { input1, input2 };
               block.AddRange(internalEquations);
               return block;
          }

          public List<LogicBase> ToLogicInputSelection()
          {
               // Returns a new list, so adding or removing items there leaves internalEquations
               // unchanged, though the equation objects are shared.
               return new List<LogicBase>(internalEquations);
          }

          public List<string> OutputStatements()
          {
               var statements = new List<string>();
               foreach(var eq in Equations)
               {
                    statements.AddRange(eq.OutputStatements());
               }
               return statements;
          }

          public List<string> Statements()
          {
               var statements = new List<string>();
               foreach (var eq in Equations)
               {
                    statements.AddRange(eq.Statements());
               }
               return statements;
          }

          public List<string> VariablesDefinition()
          {
               var statements = new List<string>();
               foreach (var eq in Equations)
               {
                    statements.AddRange(eq.VariablesDefinition());
               }
               return statements;
          }
     }
}
