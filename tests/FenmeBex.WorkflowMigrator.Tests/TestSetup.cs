using Xunit;

// Forms, the per-user registry and the stand-in server are shared by the tests, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
