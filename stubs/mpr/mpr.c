/* Stand-in for Windows networking (mpr.dll) that NetworkConnection calls: shares are plain folders
   here, so connecting and disconnecting always succeed. */
int WNetAddConnection2(void *netResource, const char *password, const char *username, int flags) { return 0; }
int WNetCancelConnection2(const char *name, int flags, int force) { return 0; }
