namespace Components.Logic.Model
{
    using Components.IEC61850.Base;
    using Components.Logic.Objects;
    using Components.Logic.Util;
    using System;

    /// <summary>
    /// Extends an association equation with a TimerObject and wraps the association's expression in
    /// a timer call chosen by timer.Type. The variable form and the comment form both pass through
    /// the same wrapping. The copy constructor builds a new TimerObject from the other's timer.
    /// </summary>
    public class TimerAssociationLogicEquation : AssociationLogicEquation
    {
        public TimerObject timer = new TimerObject();

        public TimerAssociationLogicEquation(TimerAssociationLogicEquation other) : base(other)
        {
            this.timer = new TimerObject(other.timer);
        }

        public TimerAssociationLogicEquation(DABase dataAttribute) : this(dataAttribute, LogicVariablePrefix.EQ)
        {
        }

        public TimerAssociationLogicEquation(DABase dataAttribute, LogicVariablePrefix variablePrefix) : base(dataAttribute, string.Empty, 0, variablePrefix)
        {
        }

        public override LogicEquation Clone()
        {
            return new TimerAssociationLogicEquation(this);
        }

        public override string Expression()
        {
            return TimerExpression(base.Expression());
        }

        public override string ExpressionAsComment()
        {
            return TimerExpression(base.ExpressionAsComment());
        }

        private string TimerExpression(string expression)
        {
            string result = string.Empty;

            // An empty inner expression stays empty whatever the timer type, so no timer is
            // emitted around nothing.
            if (string.IsNullOrEmpty(expression))
            {
                return result;
            }

            // Example: TON with pick-up 5 and expression "A" gives "TON_5 ( A )". When a needed
            // timer value is null, the result stays empty and the expression is dropped. TONOFF
            // needs both values. ONESHOT and RETENTIVE fall to the default case and pass the
            // expression through unchanged.
            switch (timer.Type)
            {
                case TimerType.TON:

                    if (timer.PickUpTimer != null)
                    {
                        result = string.Format("{0}_{1} ( {2} )", timer.Type.ToString(), timer.PickUpTimer, expression);
                    }
                    break;

                case TimerType.TOFF:

                    if (timer.DropOffTimer != null)
                    {
                        result = string.Format("{0}_{1} ( {2} )", timer.Type.ToString(), timer.DropOffTimer, expression);
                    }
                    break;

                case TimerType.TONOFF:

                    if (timer.PickUpTimer != null && timer.DropOffTimer != null)
                    {
                        result = string.Format("{0}_{1}_{2} ( {3} )", timer.Type.ToString(), timer.PickUpTimer, timer.DropOffTimer, expression);
                    }
                    break;

                case TimerType.PULSE:

                    // PULSE= TOFF(RISE()). Only has TOFF timer
                    if (timer.DropOffTimer != null)
                    {
                        // PULSE is written as a drop-off timer around a rising edge. Example:
                        // drop-off 2 and "A" gives "TOFF_2 ( RISE ( A ) )".
                        result = string.Format("{0}_{1} ( {2} ( {3} ) )", TimerType.TOFF.ToString(), timer.DropOffTimer, LogicModifierType.RISE, expression);
                    }
                    break;

                case TimerType.NONE:
                default: // Timer type undefined
                    result = expression;
                    break;
            }

            return result;
        }
    }
}
