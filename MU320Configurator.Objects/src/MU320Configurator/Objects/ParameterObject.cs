/*
 * Numeric value with its min, max, step and unit; nothing here checks the range.
 */
namespace MU320Configurator.Objects
{
    public class ParameterObject
    {
        public decimal Value;
        public decimal Min;
        public decimal Max;
        public decimal StepSize;
        public string Unit;
    }
}
