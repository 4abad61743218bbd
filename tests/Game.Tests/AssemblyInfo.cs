// The tests drive the engine stand-in's static state (objects, scenes, time), so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
