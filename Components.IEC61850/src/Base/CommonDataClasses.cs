namespace Components.IEC61850.Base
{
    /// <summary>
    /// Single point status (SPS).
    /// </summary>
    public class SpsDOI : DOIBase
    {
        public SpsDOI(string name) : base(name) { }
    }

    /// <summary>
    /// Controllable single point (SPC).
    /// </summary>
    public class SpcDOI : DOIBase
    {
        public SpcDOI(string name) : base(name) { }
    }

    /// <summary>
    /// Integer status (INS).
    /// </summary>
    public class InsDOI : DOIBase
    {
        public InsDOI(string name) : base(name) { }
    }

    /// <summary>
    /// Controllable double point (DPC); stVal is a <see cref="Types.DbPosEnum"/>.
    /// </summary>
    public class DpcDOI : DOIBase
    {
        public DpcDOI(string name) : base(name) { }
    }

    /// <summary>
    /// Enumerated status (ENS) whose stVal takes the values of T.
    /// </summary>
    public class EnsDOI<T> : DOIBase
    {
        public EnsDOI(string name) : base(name) { }
    }
}
