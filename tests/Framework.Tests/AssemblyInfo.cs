using Xunit;

// The parts keep static state (settings, the upgrade's paths) and windows share one display.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
