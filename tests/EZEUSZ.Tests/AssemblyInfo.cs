using Xunit;

// EZEUSCtrl and DriverLib keep their state in static fields: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
