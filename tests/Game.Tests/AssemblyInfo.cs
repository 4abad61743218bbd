// The tests share the Unity stand-in's static engine state, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
