// The parts share the test servers and the host's fixed catalog table names, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
