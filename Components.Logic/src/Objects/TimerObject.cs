/*
 * Holds a timer kind and two optional times; the default constructor sets the kind to NONE with
 * both times unset, and the second constructor copies another instance's three values.
 */
using Components.Logic.Util;
using System;

namespace Components.Logic.Objects
{
    public class TimerObject
    {
        public TimerType Type { get; set; }
        public UInt32? PickUpTimer { get; set; }
        public UInt32? DropOffTimer { get; set; }

        public TimerObject()
        {
            Type = TimerType.NONE;
            PickUpTimer = null;
            DropOffTimer = null;
        }

        public TimerObject(TimerObject other)
        {
            Type = other.Type;
            PickUpTimer = other.PickUpTimer;
            DropOffTimer = other.DropOffTimer;
        }
    }
}
