/*
 * Checks ErrorResender.ResendAll, which takes binary reports saved by the file fallback, sends
 * them through the configured connector again, reports progress to a callback, and counts the
 * responses. Reports are first produced by ProcessException against a refusing collector or a
 * connector that always answers InternalError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cz.GarviZo.Error.Core;
using cz.GarviZo.Error.Core.DataBags;
using cz.GarviZo.Error.Core.Enums;
using cz.GarviZo.Error.Core.FallbackHandlers;
using cz.GarviZo.Error.Core.Interfaces;
using cz.GarviZo.Error.Core.Tools;
using Backend.Tests.Support;
using ErrorCollector;
using Xunit;

namespace Backend.Tests.ErrorCore
{
    /// <summary>
    /// Placed in the xUnit collection named "Last".
    /// </summary>
    [Collection("Last")]
    public class ErrorResenderTests : ErrorCoreTestBase
    {
        /// <summary>
        /// Accepts soft, hard and internal errors and saves them in binary form under the product
        /// folder, in the format ResendAll reads.
        /// </summary>
        FileSystemFallback BinaryFallback()
        {
            return new FileSystemFallback { ProcessingResponse = eSaveResponse.SoftError | eSaveResponse.HardError | eSaveResponse.InternalError, PrintFormat = eErrorFormat.Binary, PathFormat = "{0}/{5}", PathRoot = ReportRoot };
        }

        [Fact]
        public void ResendAll_SendsSavedReportsWithProgressAndCountsRefusals()
        {
            using (var collector = new ErrorCollectorServer(Ports.Free()))
            {
                collector.Start();
                // The collector refuses this token, so both reports end up in binary files.
                Configure(new RestConnector { Url = collector.Url, Token = "no-valid-license" }, BinaryFallback());
                ErrorModule2.ProcessException(new TimeoutException("first"));
                ErrorModule2.ProcessException(new TimeoutException("second"));
                Assert.Equal(2, Reports("*.errorbinary").Length);

                var progress = new List<eResendErrorStatus>();
                ResendErrorBag last = null;
                ErrorResender.ResendAll((bag, status) => { progress.Add(status); last = bag; });

                // Started and Finished frame the run; each saved report goes through Starting,
                // Sending and Processed.
                Assert.Equal(new[] { eResendErrorStatus.Started,
                    eResendErrorStatus.Starting, eResendErrorStatus.Sending, eResendErrorStatus.Processed,
                    eResendErrorStatus.Starting, eResendErrorStatus.Sending, eResendErrorStatus.Processed,
                    eResendErrorStatus.Finished }, progress.ToArray());
                Assert.Equal(2, last.TotalCount);
                // Both resends are refused again with HardError.
                Assert.Equal(2, last.ResponseCounter[eSaveResponse.HardError]);
                // Four requests: two original attempts plus two resends.
                Assert.Equal(4, collector.ReceivedCount);
                // Resent files are removed even though the collector refused them.
                Assert.Empty(Reports("*.errorbinary"));
            }
        }

        /// <summary>
        /// Supports resending and answers every report with InternalError, with no network
        /// involved.
        /// </summary>
        class InternalErrorConnector : IConnector
        {
            public bool SupportResend { get { return true; } }
            public eSaveResponse Save(ErrorBag error) { return eSaveResponse.InternalError; }
        }

        [Fact]
        public void ResendAll_CountsAnInternalErrorResponse()
        {
            Configure(new InternalErrorConnector(), BinaryFallback());
            ErrorModule2.ProcessException(new TimeoutException("first"));

            ResendErrorBag last = null;
            ErrorResender.ResendAll((bag, status) => last = bag);

            // The single saved report's resend is counted under InternalError.
            Assert.Equal(1, last.ResponseCounter[eSaveResponse.InternalError]);
        }
    }
}
