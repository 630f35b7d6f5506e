using Xunit;

// The engine stand-in, the game's signals and ComponentLookup's caches are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
