using Xunit;

// The tests share one database file and one backend stand-in.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
