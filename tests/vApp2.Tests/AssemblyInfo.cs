using Xunit;

// The client keeps global state (settings singleton, named pipes, one log buffer), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
