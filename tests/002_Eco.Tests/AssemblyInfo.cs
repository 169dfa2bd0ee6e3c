// The framework fills its static model caches (default tagged values, type services) on first
// use without locking, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
