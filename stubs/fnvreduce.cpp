// Stands in for the native library libfnvreduce: the reduce-object container, frame info, object
// parameters, source info and regions of interest, as the C# files in src/reduce call them. The
// exports marked "host part" are not called by the library; the tests and the example call them to
// play the host.
#include "stub.h"
#include <cerrno>
#include <cmath>
#include <cstdio>
#include <limits>
#include <vector>

struct Rect { int32_t left, top, right, bottom; };

// the Error members of ralledex.Unit and ralledex.TempType
enum { UnitError = 12, TempTypeError = 4 };

struct FrameInfo : Counted
{
	struct Entry { std::string name, value, unit, type; };
	double time = 0;
	uint64_t frame = 0;
	uint8_t preset = 0;
	std::vector<Entry> entries;
};

struct ObjectParameters : Counted
{
};

// each field: its type, its accessor's name, its value until set
#define SOURCE_FIELDS(X) \
	X(int32_t, adBits, 0) X(std::string, camera, "") X(bool, presetSequencing, false) \
	X(bool, superframing, false) X(bool, abated, false) X(uint8_t, numPresets, 0) \
	X(int32_t, dataType, DataTypeError) X(uint16_t, imageWidth, 0) X(uint16_t, imageHeight, 0) \
	X(Rect, offset, Rect()) X(bool, interlaced, false) X(int32_t, adBitShift, 0) \
	X(int32_t, baseUnit, UnitError) X(int32_t, baseTempType, TempTypeError) X(uint16_t, frameWidth, 0) \
	X(uint16_t, frameHeight, 0) X(uint16_t, packetWidth, 0) X(uint16_t, packetHeight, 0) \
	X(uint16_t, numFramesPerPacket, 0) X(double, time, 0) X(bool, timeValid, false) \
	X(std::string, cameraModel, "") X(std::string, cameraPartNumber, "") X(std::string, cameraSerial, "") \
	X(std::string, lens, "") X(std::string, lensPartNumber, "") X(std::string, lensSerial, "") \
	X(std::string, filter, "") X(std::string, filterPartNumber, "") X(std::string, filterSerial, "") \
	X(std::string, lensFilter, "") X(std::string, lensFilterPartNumber, "") X(std::string, lensFilterSerial, "") \
	X(std::string, classifacation, "") X(double, bandpassStart, 0) X(double, bandpassEnd, 0) \
	X(bool, bandpassValid, false) X(double, iHFov, 0) X(double, iVFov, 0) X(bool, fovValid, false) \
	X(bool, gpsValid, false) X(double, gpsLatitude, 0) X(double, gpsLongitude, 0)

// each field of a preset slot, read through fnvreduceSourceInfo_preset<Name>
#define PRESET_FIELDS(X) \
	X(bool, Available, false) X(double, IntTime, 0) X(bool, IntTimeValid, false) X(float, FrameRate, 0) \
	X(bool, FrameRateValid, false) X(uint32_t, NumFrames, 0) X(bool, Calibrated, false) \
	X(double, MinTemp, 0) X(double, MaxTemp, 0)

#define DECLARE_FIELD(type, name, initial) type name = initial;

struct SourceInfo : Counted
{
	SOURCE_FIELDS(DECLARE_FIELD)
	struct Preset { PRESET_FIELDS(DECLARE_FIELD) } presets[8];
};

struct ReduceObjects : Counted
{
	FrameInfo* frameInfos[256] = {};
	ObjectParameters* objectParameters = nullptr;
	SourceInfo* sourceInfo = nullptr;
	~ReduceObjects()
	{
		for (FrameInfo* fi : frameInfos)
			release(fi);
		release(objectParameters);
		release(sourceInfo);
	}
};

// the held object, else a new one held when createIfDNE; the caller's reference comes with it
template <class T> static T* getHeld(T*& held, int createIfDNE)
{
	if (!held && createIfDNE)
		held = new T();
	return Counted::retain(held);
}

// a text value parsed into a field; false when it does not parse whole
static bool parse(const char* text, std::string& out) { out = text; return true; }

static bool parse(const char* text, double& out)
{
	char* end;
	errno = 0;
	out = strtod(text, &end);
	return *text && !*end && errno == 0;
}

static bool parse(const char* text, float& out)
{
	double d;
	return parse(text, d) && (out = (float)d, true);
}

static bool parse(const char* text, bool& out)
{
	std::string s = text;
	out = s == "true" || s == "1";
	return out || s == "false" || s == "0";
}

template <class T> static bool parse(const char* text, T& out)
{
	char* end;
	errno = 0;
	long long v = strtoll(text, &end, 10);
	if (!*text || *end || errno != 0 || v < (long long)std::numeric_limits<T>::min() || v > (long long)std::numeric_limits<T>::max())
		return false;
	out = (T)v;
	return true;
}

static bool parse(const char* text, Rect& out)
{
	int end = 0;
	return sscanf(text, "%d,%d,%d,%d%n", &out.left, &out.top, &out.right, &out.bottom, &end) == 4 && !text[end];
}

// the field takes the value only when all of it parses
template <class T> static bool assign(const char* text, T& field)
{
	T value;
	return parse(text, value) && (field = value, true);
}

template <class T> static T result(const T& v) { return v; }
static char* result(const std::string& v) { return copyString(v); }

extern "C" {

ReduceObjects* fnvreduceReduceObjects_Alloc() { return new ReduceObjects(); }
void fnvreduceReduceObjects_Free(ReduceObjects* objs) { Counted::release(objs); }

FrameInfo* fnvreduceReduceObjects_GetFrameInfo(ReduceObjects* objs, uint8_t preset, int createIfDNE)
{
	FrameInfo*& held = objs->frameInfos[preset];
	if (!held && createIfDNE) {
		held = new FrameInfo();
		held->preset = preset;
	}
	return Counted::retain(held);
}

ObjectParameters* fnvreduceReduceObjects_GetObjectParameters(ReduceObjects* objs, int createIfDNE)
{
	return getHeld(objs->objectParameters, createIfDNE);
}

SourceInfo* fnvreduceReduceObjects_GetSourceInfo(ReduceObjects* objs, int createIfDNE)
{
	return getHeld(objs->sourceInfo, createIfDNE);
}

FrameInfo* fnvreduceFrameInfo_Alloc() { return new FrameInfo(); }
void fnvreduceFrameInfo_Free(FrameInfo* fi) { Counted::release(fi); }
double fnvreduceFrameInfo_time(FrameInfo* fi) { return fi->time; }
uint64_t fnvreduceFrameInfo_frame(FrameInfo* fi) { return fi->frame; }
uint8_t fnvreduceFrameInfo_preset(FrameInfo* fi) { return fi->preset; }
uint32_t fnvreduceFrameInfo_numEntries(FrameInfo* fi) { return (uint32_t)fi->entries.size(); }

uint32_t fnvreduceFrameInfo_GetIndex(FrameInfo* fi, const char* name)
{
	uint32_t i = 0;
	while (i < fi->entries.size() && fi->entries[i].name != fromC(name))
		i++;
	return i;
}

#define FRAME_ENTRY_FIELD(field, Field) \
	char* fnvreduceFrameInfo_Get##Field##At(FrameInfo* fi, uint32_t i) \
	{ \
		return i < fi->entries.size() ? copyString(fi->entries[i].field) : nullptr; \
	}
FRAME_ENTRY_FIELD(name, Name)
FRAME_ENTRY_FIELD(value, Value)
FRAME_ENTRY_FIELD(unit, Unit)
FRAME_ENTRY_FIELD(type, Type)

char* fnvreduceFrameInfo_GetValue(FrameInfo* fi, const char* name) { return fnvreduceFrameInfo_GetValueAt(fi, fnvreduceFrameInfo_GetIndex(fi, name)); }
char* fnvreduceFrameInfo_GetUnit(FrameInfo* fi, const char* name) { return fnvreduceFrameInfo_GetUnitAt(fi, fnvreduceFrameInfo_GetIndex(fi, name)); }
char* fnvreduceFrameInfo_GetType(FrameInfo* fi, const char* name) { return fnvreduceFrameInfo_GetTypeAt(fi, fnvreduceFrameInfo_GetIndex(fi, name)); }

// host part: sets time (an OLE date), frame and preset
void fnvreduceFrameInfo_Set(FrameInfo* fi, double time, uint64_t frame, uint8_t preset)
{
	fi->time = time;
	fi->frame = frame;
	fi->preset = preset;
}

// host part: adds an entry, replacing one of the same name
void fnvreduceFrameInfo_AddEntry(FrameInfo* fi, const char* name, const char* value, const char* unit, const char* type)
{
	uint32_t i = fnvreduceFrameInfo_GetIndex(fi, name);
	if (i == fi->entries.size())
		fi->entries.emplace_back();
	fi->entries[i] = { fromC(name), fromC(value), fromC(unit), fromC(type) };
}

SourceInfo* fnvreduceSourceInfo_Alloc() { return new SourceInfo(); }
void fnvreduceSourceInfo_Free(SourceInfo* si) { Counted::release(si); }
Guid fnvreduceSourceInfo_pixelType(SourceInfo* si) { return pixelTypeOf(si->dataType); }

#define SOURCE_ACCESSOR(type, name, initial) \
	decltype(result(type())) fnvreduceSourceInfo_##name(SourceInfo* si) { return result(si->name); }
SOURCE_FIELDS(SOURCE_ACCESSOR)

#define PRESET_ACCESSOR(type, name, initial) \
	type fnvreduceSourceInfo_preset##name(SourceInfo* si, uint8_t ps) { return si->presets[ps].name; }
PRESET_FIELDS(PRESET_ACCESSOR)

// host part: sets the field read by the accessor of that name from text (a preset field in the
// given slot); false for an unknown name or a value that does not parse
bool fnvreduceSourceInfo_Set(SourceInfo* si, const char* name, uint8_t slot, const char* value)
{
	std::string field = fromC(name);
#define SET_SOURCE_FIELD(type, name, initial) if (field == #name) return assign(value, si->name);
#define SET_PRESET_FIELD(type, name, initial) if (field == "preset" #name) return slot < 8 && assign(value, si->presets[slot].name);
	SOURCE_FIELDS(SET_SOURCE_FIELD)
	PRESET_FIELDS(SET_PRESET_FIELD)
	return false;
}

}
