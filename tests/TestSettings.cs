using Xunit;

// The engine stand-in's scene, clock and managers are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
