using Xunit;

// The program keeps its session in static state (Parameters, the temp folder, the device's
// accounts): the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
