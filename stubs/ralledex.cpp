// Stands in for the native library libralledex: typed buffers, pixel types, calendar helpers,
// string lists and directory listings, as the C# files in src/ call them. The exports marked
// "host part" are not called by the library; the tests and the example call them to play the host.
#include "stub.h"
#include <algorithm>
#include <cstdio>
#include <dirent.h>
#include <sys/stat.h>
#include <vector>

typedef char* (*DupStrFn)(const char* str);
static std::atomic<DupStrFn> dupStrFn{nullptr};

// a copy through the registered function once there is one, else a malloc copy
static char* dupString(const std::string& s)
{
	DupStrFn fn = dupStrFn.load();
	return fn ? fn(s.c_str()) : copyString(s);
}

typedef int (*TypedBufferAllocFn)(int type, uint32_t size, void** data, void** obj);
typedef void (*TypedBufferFreeFn)(void* data, void* obj);

// the native record of a typed buffer whose storage the caller's alloc function supplied
struct TypedBuffer
{
	int32_t type;
	uint32_t size;
	void* data;
	void* obj;
	TypedBufferFreeFn free;
};

struct StringArray : Counted
{
	std::vector<std::string> items;
};

struct DirectoryEntry : Counted
{
	std::string name, path;
	uint32_t attributes = 0;
	int64_t size = 0;
	double modifiedTime = 0;
	std::vector<std::pair<std::string, std::string>> properties;
};

struct DirectoryListing : Counted
{
	std::string directory;
	std::vector<DirectoryEntry*> entries;
	~DirectoryListing() { for (DirectoryEntry* e : entries) release(e); }
};

enum { AttrDirectory = 0x1, AttrFile = 0x2, AttrReadOnly = 0x4, AttrHidden = 0x8 };

static bool isLeapYear(int year)
{
	return (year % 4 == 0 && year % 100 != 0) || year % 400 == 0;
}

static int daysInMonth(int year, int month)
{
	static const int days[] = { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
	return month == 2 && isLeapYear(year) ? 29 : days[month - 1];
}

extern "C" {

int ralledexGetDataWidth(int dt)
{
	return dataWidth(dt);
}

int ralledexGetPixelWidth(const uint8_t* pt)
{
	return dataWidth(dataTypeOf(pt));
}

int ralledexPixelTypeToDataType(const uint8_t* pt)
{
	return dataTypeOf(pt);
}

TypedBuffer* ralledexPInvokeTypedBuffer_Alloc(int type, uint32_t size, TypedBufferAllocFn alloc, TypedBufferFreeFn free)
{
	void* data = nullptr;
	void* obj = nullptr;
	if (!alloc(type, size, &data, &obj))
		return nullptr;
	return new TypedBuffer{ type, size, data, obj, free };
}

void ralledexSetDupStrFn(DupStrFn fn)
{
	dupStrFn = fn;
}

int ralledexDateTime_GetDayInYear(int year, int month, int day)
{
	if (month < 1 || month > 12 || day < 1 || day > daysInMonth(year, month))
		return -1;
	for (int m = 1; m < month; m++)
		day += daysInMonth(year, m);
	return day;
}

void ralledexDateTime_GetDayInMonth(int* month, int* day, int year, int yday)
{
	*month = 0;
	*day = 0;
	if (yday < 1 || yday > (isLeapYear(year) ? 366 : 365))
		return;
	int m = 1;
	for (; yday > daysInMonth(year, m); m++)
		yday -= daysInMonth(year, m);
	*month = m;
	*day = yday;
}

int ralledexDateTime_IsLeapYear(int year)
{
	return isLeapYear(year);
}

StringArray* ralledexStringArray_Alloc()
{
	return new StringArray();
}

uint32_t ralledexStringArray_size(StringArray* arr)
{
	return (uint32_t)arr->items.size();
}

char* ralledexStringArray_at(StringArray* arr, uint32_t i)
{
	return i < arr->items.size() ? dupString(arr->items[i]) : nullptr;
}

void ralledexStringArray_Free(StringArray* arr)
{
	Counted::release(arr);
}

// host part: appends a string to the list
void ralledexStringArray_Append(StringArray* arr, const char* str)
{
	arr->items.push_back(fromC(str));
}

char* ralledexFileSystemDirectoryEntry_name(DirectoryEntry* e) { return dupString(e->name); }
char* ralledexFileSystemDirectoryEntry_path(DirectoryEntry* e) { return dupString(e->path); }
uint32_t ralledexFileSystemDirectoryEntry_attributes(DirectoryEntry* e) { return e->attributes; }
int64_t ralledexFileSystemDirectoryEntry_size(DirectoryEntry* e) { return e->size; }
double ralledexFileSystemDirectoryEntry_modifiedTime(DirectoryEntry* e) { return e->modifiedTime; }
void ralledexFileSystemDirectoryEntry_Free(DirectoryEntry* e) { Counted::release(e); }
uint32_t ralledexFileSystemDirectoryEntry_propertyCount(DirectoryEntry* e) { return (uint32_t)e->properties.size(); }

char* ralledexFileSystemDirectoryEntry_propertyName(DirectoryEntry* e, uint32_t i)
{
	return i < e->properties.size() ? dupString(e->properties[i].first) : nullptr;
}

char* ralledexFileSystemDirectoryEntry_propertyValue(DirectoryEntry* e, uint32_t i)
{
	return i < e->properties.size() ? dupString(e->properties[i].second) : nullptr;
}

char* ralledexFileSystemDirectoryListing_directory(DirectoryListing* l) { return dupString(l->directory); }
uint32_t ralledexFileSystemDirectoryListing_entryCount(DirectoryListing* l) { return (uint32_t)l->entries.size(); }

DirectoryEntry* ralledexFileSystemDirectoryListing_entry(DirectoryListing* l, uint32_t i)
{
	return i < l->entries.size() ? Counted::retain(l->entries[i]) : nullptr;
}

void ralledexFileSystemDirectoryListing_Free(DirectoryListing* l)
{
	Counted::release(l);
}

// host part: lists a real directory, sorted by name; NULL when it cannot be read
DirectoryListing* ralledexFileSystem_ListDirectory(const char* directory)
{
	DIR* dir = opendir(directory);
	if (!dir)
		return nullptr;
	DirectoryListing* listing = new DirectoryListing();
	listing->directory = directory;
	while (dirent* d = readdir(dir)) {
		std::string name = d->d_name;
		struct stat st;
		std::string path = listing->directory + "/" + name;
		if (name == "." || name == ".." || stat(path.c_str(), &st) != 0)
			continue;
		DirectoryEntry* e = new DirectoryEntry();
		e->name = name;
		e->path = path;
		bool isDir = S_ISDIR(st.st_mode);
		e->attributes = isDir ? AttrDirectory : AttrFile;
		if (!(st.st_mode & (S_IWUSR | S_IWGRP | S_IWOTH)))
			e->attributes |= AttrReadOnly;
		if (name[0] == '.')
			e->attributes |= AttrHidden;
		e->size = isDir ? 0 : (int64_t)st.st_size;
		// an OLE Automation date: days since 1899-12-30, which is 25569 days before 1970-01-01
		e->modifiedTime = (st.st_mtim.tv_sec + st.st_mtim.tv_nsec / 1e9) / 86400.0 + 25569.0;
		char mode[16];
		snprintf(mode, sizeof mode, "%o", (unsigned)(st.st_mode & 07777));
		e->properties.push_back({ "mode", mode });
		listing->entries.push_back(e);
	}
	closedir(dir);
	std::sort(listing->entries.begin(), listing->entries.end(),
		[](DirectoryEntry* a, DirectoryEntry* b) { return a->name < b->name; });
	return listing;
}

}
