using Xunit;

// The program's Messenger, language service and registration state are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
