using Xunit;

// The engine stand-in keeps one world (objects, clock, scenes): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
