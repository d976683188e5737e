/* Stand-in for Windows' Kernel32 CloseHandle, which the suite P/Invokes in every Dispose.
   Mono looks for libKernel32.so beside the program; this one reports success and closes nothing. */
int CloseHandle(void *handle) { (void)handle; return 1; }
