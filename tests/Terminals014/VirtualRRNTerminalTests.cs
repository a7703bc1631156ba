/*
 * Checks that a payment on the virtual terminal fails with the manual-response error, even for an
 * empty request.
 */
using cz.GarviZo.Payments;
using cz.GarviZo.Payments.Terminals.DataBag;
using cz.GarviZo.Payments.Terminals.Enums;
using Xunit;

namespace Backend.Tests.Terminals014
{
    public class VirtualRRNTerminalTests
    {
        [Fact]
        public void PaymentAnswersThatAManualResponseIsRequired()
        {
            var response = new VirtualRRNTerminal().Payment(new PaymentRequest());

            Assert.False(response.IsSuccess);
            Assert.Equal(eTerminalError.ManualResponseRequired, response.Error.Error);
        }
    }
}
