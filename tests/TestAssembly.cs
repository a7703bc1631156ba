using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

// Several tests set the working folder (the modules read their .config files from it) or start servers on
// fixed ports, so the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Backend.Tests.CollectionOrderer", "Backend.Tests")]

namespace Backend.Tests
{
    /// <summary>
    /// Runs the collections "First" and "ErrorCore" (the tests that read tests/App.config) before all others and
    /// "Last" after them: once a test has used System.Web or the event log in this process (HttpUtility,
    /// ErrorResender, 002's event-log fallback), Mono no longer finds the test domain's appSettings.
    /// </summary>
    public class CollectionOrderer : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            var order = new[] { "First", "ErrorCore" };
            return testCollections.OrderBy(x => x.DisplayName == "Last" ? 3 : Array.IndexOf(order, x.DisplayName) is int i && i >= 0 ? i : 2);
        }
    }
}
