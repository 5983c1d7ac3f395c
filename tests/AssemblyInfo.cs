// The engine stand-in is one process-wide player: tests run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
