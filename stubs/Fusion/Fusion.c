/* Stand-in for Windows' Fusion.dll (the .NET download cache), of which gacutilsubst calls NukeDownloadedCache.
 * Deletes the contents of the download-cache folder named by GACUTILSUBST_DOWNLOAD_CACHE (default:
 * $XDG_CACHE_HOME/assembly/dl3, or ~/.cache/assembly/dl3) and returns 0, or the errno of the first failure. */
#define _XOPEN_SOURCE 500
#include <errno.h>
#include <ftw.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/stat.h>

static int remove_entry(const char *path, const struct stat *sb, int type, struct FTW *ftw)
{
	if (ftw->level == 0)
		return 0;
	return remove(path) == 0 ? 0 : errno;
}

int NukeDownloadedCache(void)
{
	char path[4096];
	const char *dir = getenv("GACUTILSUBST_DOWNLOAD_CACHE");
	struct stat sb;

	if (dir == NULL || *dir == '\0') {
		if (getenv("XDG_CACHE_HOME") != NULL && *getenv("XDG_CACHE_HOME") != '\0')
			snprintf(path, sizeof path, "%s/assembly/dl3", getenv("XDG_CACHE_HOME"));
		else
			snprintf(path, sizeof path, "%s/.cache/assembly/dl3", getenv("HOME") ? getenv("HOME") : "");
		dir = path;
	}
	if (stat(dir, &sb) != 0)
		return errno == ENOENT ? 0 : errno;
	if (!S_ISDIR(sb.st_mode))
		return ENOTDIR;
	return nftw(dir, remove_entry, 16, FTW_DEPTH | FTW_PHYS);
}
