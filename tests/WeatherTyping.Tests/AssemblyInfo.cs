using Xunit;

// Tests set static state of the program (write path, protocol version, message factories): run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
