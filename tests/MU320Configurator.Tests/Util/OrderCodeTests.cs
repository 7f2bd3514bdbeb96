using MU320Configurator.Util;
using Xunit;

namespace MU320Configurator.Tests.Util
{
    public class OrderCodeTests
    {
        // Slots C..H at offsets 7..18: B3, B5, none, B4, analog P1 and P5.
        private const string Cortec = "MU32011B3B5XXB4P1P5XXXXXX";

        /// <summary>
        /// Each slot owns 16 Ind numbers (C from Ind1, as the driver's template numbers them) and
        /// its board keeps as many inputs and outputs as the board model has.
        /// </summary>
        [Fact]
        public void BinaryNumbersFollowTheSlotsAndBoards()
        {
            Assert.Equal(new[] { "C", "D", "F" }, Utility.GetBinarySlots(Cortec, Utility.HasBI));
            Assert.Equal(new[] { "D", "F" }, Utility.GetBinarySlots(Cortec, Utility.HasBO));

            var inputs = Utility.GetAllInputs(Cortec);
            Assert.Equal(16 + 6 + 6, inputs.Count);
            Assert.Equal(new[] { 1, 16, 17, 22, 49, 54 }, new[] { inputs[0], inputs[15], inputs[16], inputs[21], inputs[22], inputs[27] });

            Assert.Null(Utility.GetOutputs("C", Cortec));
            Assert.Equal(new[] { 17, 18, 19, 20, 21, 22 }, Utility.GetOutputs("D", Cortec));
            Assert.Equal(new[] { 49, 50, 51, 52, 53, 54, 55, 56 }, Utility.GetOutputs("F", Cortec));
            Assert.True(Utility.HasAnalog("H", Cortec));
        }
    }
}
