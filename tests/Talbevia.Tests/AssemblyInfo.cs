using Xunit;

// The tests start listeners, helper processes and programs that share environment variables and files.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
