// Shared by the native stand-ins (libralledex, libfnvreduce, libfnvfile): the pixel-type ids, the
// reference count every handed-out object carries and the malloc string copies.
#pragma once
#include <atomic>
#include <cstdint>
#include <cstdlib>
#include <cstring>
#include <string>

// DataType, in the order of ralledex.DataType
enum DataType { Int8, UInt8, Int16, UInt16, Int32, UInt32, Int64, UInt64, Flt32, Flt64, RGB24, RGB48, DataTypeError };

// a Guid by value, its bytes in Guid.ToByteArray() order
struct Guid { uint8_t bytes[16]; };

// the stand-ins' own pixel-type id of each DataType: a fixed prefix, then the DataType number
inline Guid pixelTypeOf(int dt)
{
	Guid g = {{ 0x52, 0x4c, 0x58, 0x50, 0x49, 0x58, 0x45, 0x4c, 0x54, 0x59, 0x50, 0x45, 0, 0, 0, 0 }};
	if (dt < Int8 || dt >= DataTypeError)
		return Guid();
	g.bytes[15] = (uint8_t)dt;
	return g;
}

// the DataType of a pixel-type id, DataTypeError for an unknown one
inline int dataTypeOf(const uint8_t* pt)
{
	Guid g = pixelTypeOf(Int8);
	if (memcmp(pt, g.bytes, 15) != 0 || pt[15] >= DataTypeError)
		return DataTypeError;
	return pt[15];
}

// bytes per pixel of a DataType, 0 for anything else
inline int dataWidth(int dt)
{
	static const int widths[] = { 1, 1, 2, 2, 4, 4, 8, 8, 4, 8, 3, 6 };
	return dt >= Int8 && dt < DataTypeError ? widths[dt] : 0;
}

// One reference at creation; release() drops one and deletes with the last.
struct Counted
{
	std::atomic<int> refs{1};
	virtual ~Counted() {}
	template <class T> static T* retain(T* obj) { if (obj) obj->refs++; return obj; }
	static void release(Counted* obj) { if (obj && --obj->refs == 0) delete obj; }
};

// a fresh malloc copy, which .NET frees after reading it
inline char* copyString(const std::string& s)
{
	return strdup(s.c_str());
}

inline std::string fromC(const char* s)
{
	return s ? s : "";
}
