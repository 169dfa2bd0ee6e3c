// Mono's runtime has crashed the test host (SIGSEGV) when the registry tests ran beside others: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
