/*
 * View model for a timer editor bound to a TimerObject. Setting Timer pushes its type and its
 * pickup and dropoff values through the string properties, which parse text into nullable uint
 * fields. Setting Type decides which of the two values is editable by way of the two enablement
 * flags. ValidateTimerObject checks only the enabled values: each must be present and at most
 * Constants.MAX_TIMER_VALUE. On failure it shows an error and requests focus on the field that
 * failed. GetTimerObject returns the timer only when that validation passes.
 */
using Components.Logic.Objects;
using Components.Logic.Util;
using Services;
using System;
using System.Windows;

namespace Components.Logic.ViewModel
{
    public class LogicTimerViewModel : Base.ViewModel.ControlViewModelBase
    {
        private bool isPickupTimerEnabled;
        private bool isDropOffTimerEnabled;

        public TimerObject Timer
        {
            get
            {
                return timer;
            }
            set
            {
                timer = value;

                // Type is assigned first so the enablement flags are recomputed for the new timer.
                // A missing value becomes an empty string, which fails to parse in the setters and
                // so stays null.
                Type = timer.Type;
                PickUpTimer = timer.PickUpTimer.HasValue ? timer.PickUpTimer.ToString() : string.Empty;
                DropOffTimer = timer.DropOffTimer.HasValue ? timer.DropOffTimer.ToString() : string.Empty;
            }
        }

        public TimerType Type
        {
            get { return Timer.Type; }
            set
            {
                Timer.Type = value;

                // Worked cases: TON enables pickup only, TOFF and PULSE enable dropoff only,
                // TONOFF enables both, and any other type disables both.
                IsPickupTimerEnabled = Timer.Type == TimerType.TON || Timer.Type == TimerType.TONOFF;
                IsDropOffTimerEnabled = Timer.Type == TimerType.TOFF || Timer.Type == TimerType.TONOFF || Timer.Type == TimerType.PULSE;

                RaisePropertyChanged("Type");
            }
        }

        public string PickUpTimer
        {
            get
            {
                return Timer.PickUpTimer == null ? string.Empty : Timer.PickUpTimer.ToString();
            }
            set
            {
                // Any parse failure sets the value to null, whether the input is empty, null,
                // non-numeric, negative or above uint.MaxValue; ValidateTimerValue later rejects
                // that null. For example, "abc" becomes null and "500" becomes 500.
                try
                {
                    Timer.PickUpTimer = uint.Parse(value);
                }
                catch
                {
                    Timer.PickUpTimer = null;
                }
                RaisePropertyChanged("PickUpTimer");
            }
        }

        public string DropOffTimer
        {
            get
            {
                return Timer.DropOffTimer == null ? string.Empty : Timer.DropOffTimer.ToString();
            }
            set
            {
                try
                {
                    Timer.DropOffTimer = uint.Parse(value);
                }
                catch
                {
                    Timer.DropOffTimer = null;
                }
                RaisePropertyChanged("DropOffTimer");
            }
        }

        public bool IsPickupTimerEnabled
        {
            get { return isPickupTimerEnabled; }
            set
            {
                isPickupTimerEnabled = value;
                RaisePropertyChanged("IsPickupTimerEnabled");
            }
        }

        public bool IsDropOffTimerEnabled
        {
            get { return isDropOffTimerEnabled; }
            set
            {
                isDropOffTimerEnabled = value;
                RaisePropertyChanged("IsDropOffTimerEnabled");
            }
        }

        public string ToolTipValue
        {
            // The displayed range is 0 to MAX_TIMER_VALUE. The upper bound matches
            // ValidateTimerValue, and the lower bound follows from the uint type.
            get { return string.Format("{0} - {1}", 0, Constants.MAX_TIMER_VALUE); }
        }

        public string Title
        {
            get { return Components.Logic.Properties.Resources.Timer_Setting; }
        }
        public string TimerValuePickupLabel
        {
            get { return Components.Logic.Properties.Resources.Pickup_Timer; }
        }
        public string TimerValueDropoffLabel
        {
            get { return Components.Logic.Properties.Resources.Dropoff_Timer; }
        }
        public string UnitLabel
        {
            get { return Components.Logic.Properties.Resources.ms; }
        }
        /// <summary>
        /// Backing field for Timer. The constructor creates it, so the bound getters can
        /// dereference it before any Timer is assigned.
        /// </summary>
        private TimerObject timer;

        public LogicTimerViewModel()
        {
            timer = new TimerObject();
        }

        /// <summary>
        /// Validation names the fixed Title resource in its error messages. An invalid timer yields
        /// null rather than a partially valid object.
        /// </summary>
        public TimerObject GetTimerObject()
        {
            if (ValidateTimerObject(Title))
                return Timer;
            return null;
        }

        public bool ValidateTimerObject(string IEC61850Name)
        {
            // Pickup is checked before dropoff, so when both fail only the pickup error is shown
            // and focused.
            if (isPickupTimerEnabled && !ValidateTimerValue(Timer.PickUpTimer))
            {
                string errorMessage = String.Format("{0} {1}: {2}.", Components.Logic.Properties.Resources.Error_in, IEC61850Name, Components.Logic.Properties.Resources.Pickup_Timer);
                base.GetService<IMessageBoxService>().ShowErrorMessage(errorMessage);
                RaiseSetFocusRequested("TPICKUP");
                return false;
            }
            if (IsDropOffTimerEnabled && !ValidateTimerValue(Timer.DropOffTimer))
            {
                string errorMessage = String.Format("{0} {1}: {2}.", Components.Logic.Properties.Resources.Error_in, IEC61850Name, Components.Logic.Properties.Resources.Dropoff_Timer);
                base.GetService<IMessageBoxService>().ShowErrorMessage(errorMessage);
                RaiseSetFocusRequested("TDROPOFF");
                return false;
            }

            return true;
        }

        private bool ValidateTimerValue(uint? timerValue)
        {
            // Null, from unparsable or cleared input, fails this check. A value equal to
            // MAX_TIMER_VALUE passes, and one above it fails.
            return timerValue != null && timerValue <= Constants.MAX_TIMER_VALUE;
        }
    }
}
