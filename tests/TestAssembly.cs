using Xunit;

// Several tests set the working folder (the modules read their .config files from it) or start servers on
// fixed ports, so the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
