// The program numbers its tickets and orders as the highest number plus one, as one user at a time does:
// the tests run one after another, as such users would.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
