// Mono's runtime has crashed the test host (SIGSEGV in native code) when tests ran side by side: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
