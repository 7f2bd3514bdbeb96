/*
 * Wraps a LogicBase node with a negation flag and renders it as text, by the node's LogicVariable
 * or its IEC61850Name, enclosing negated ones in LogicOperator.NOT's text and parentheses.
 * Equality through the operators and both Equals overloads depends only on the wrapped node.
 */
using System;
using Components.Logic.Util;

namespace Components.Logic.Model
{
	/// <summary>
	/// 逻辑参数引用
	/// </summary>
	public class LogicElement : IEquatable<LogicElement>
	{
		private LogicBase element;

		/// <summary>
		/// Two nulls are equal; a null left side is unequal to any non-null; otherwise this defers
		/// to Equals(LogicElement).
		/// </summary>
		public static bool operator ==(LogicElement x, LogicElement y)
		{
			// If both are null, or both are same instance, return true.
			if (ReferenceEquals(null, x) && ReferenceEquals(null, y))
			{
				return true;
			}

			return !ReferenceEquals(null, x) && x.Equals(y);
		}

		public static bool operator !=(LogicElement x, LogicElement y)
		{
			return !(x == y);
		}

		/// <summary>
		/// 是否取反节点
		/// </summary>
		public bool isNot { get; set; }

		/// <summary>
		/// 节点
		/// </summary>
		public LogicBase Element
		{
			get { return element; }
		}

	    public string ToolTip
	    {
	        get
	        {
                return this.Element == null ? null : this.Element.Tooltip;
	        }
	    }

	    public LogicElement(LogicBase logic, bool isNot = false)
		{
			element = logic;
			this.isNot = isNot;
		}

		/// <summary>
		/// Shares the other's node reference rather than copying the node.
		/// </summary>
		public LogicElement(LogicElement other)
			: this(other.Element, other.isNot)
		{
		}

		/// <summary>
		/// With isNot set, variable A becomes the NOT text followed by " ( A )".
		/// </summary>
		public string MakeElementString()
		{
			if (isNot == false)
			{
				return element.LogicVariable;
			}
			return string.Format("{0} ( {1} )", LogicOperator.NOT.ToString(), element.LogicVariable);
		}

		public string MakeIec61850NameString()
		{
			var tx = element.IEC61850Name;

			if (isNot)
			{
				tx = string.Format("{0} ( {1} )", LogicOperator.NOT.ToString(), tx);
			}
			return tx;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj))
			{
				return true;
			}
			if (ReferenceEquals(null, obj))
			{
				return false;
			}
			// Requires the exact same runtime type, so a subclass instance never equals a base
			// instance.
			if (obj.GetType() != GetType())
			{
				return false;
			}
			return Equals(obj as LogicElement);
		}

		public override int GetHashCode()
		{
		    // isNot is left out, in line with Equals.
		    var tx = Element.IEC61850Name + this.GetType().Name;
			return tx.GetHashCode();
		}

		public bool Equals(LogicElement other)
		{
			if (ReferenceEquals(null, other))
			{
				return false;
			}

			// isNot is ignored, so a node and its negation compare equal.
			return this.Element == other.Element;
		}
	}
}
