using Xunit;

// The game's managers are singletons and its window is one SDL surface: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
