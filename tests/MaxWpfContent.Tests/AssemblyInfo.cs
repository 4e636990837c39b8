using Xunit;

// The stand-in host keeps its registrations and listeners in static state, as the host does, so
// the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
