namespace MU320Configurator.Util
{
    /// <summary>
    /// Failure kinds of the device; the view imports it under the name Failures and reads nothing
    /// from it yet.
    /// </summary>
    public static class MU320Failures
    {
    }
}
