// Stands in for the native library libfnvreduce: the reduce-object container, frame info, object
// parameters, source info and regions of interest, as the C# files in src/reduce call them. The
// exports marked "host part" are not called by the library; the tests and the example call them to
// play the host.
#include "stub.h"
#include <algorithm>
#include <cerrno>
#include <cmath>
#include <cstdio>
#include <fstream>
#include <limits>
#include <sstream>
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

struct Point { int32_t x, y; };
struct PointF { double x, y; };
struct RectF { double top, left, bottom, right; };

// the region types this stand-in draws, numbered as ralledex.reduce.RoiType
enum RoiType { RoiRect, RoiEllipse, RoiLine, RoiCursor, RoiTypeCount };
static const char* const roiTypeNames[RoiTypeCount] = { "Rect", "Ellipse", "Line", "Cursor" };

struct Roi : Counted
{
	int32_t type = RoiRect;
	std::string name;
	// Rect and Ellipse: top, left, bottom, right; Line: x1, y1, x2, y2; Cursor: x, y, x, y
	double g[4] = {};
	double emissivity = 1, distance = 0;
	bool useEmissivity = false, useDistance = false;
	// the size of the last reduced frame, and what the reduction gave
	int32_t frameWidth = 0, frameHeight = 0;
	struct Stats
	{
		uint32_t numPixels = 0;
		double sum = 0, mean = 0, standardDeviation = 0, minValue = 0, maxValue = 0, centerValue = 0;
		Point minPosition = {}, maxPosition = {};
	} stats;

	// the extent: left, top, right, bottom
	void bounds(double& x0, double& y0, double& x1, double& y1) const
	{
		bool xy = type == RoiLine || type == RoiCursor;
		x0 = std::min(g[xy ? 0 : 1], g[xy ? 2 : 3]);
		x1 = std::max(g[xy ? 0 : 1], g[xy ? 2 : 3]);
		y0 = std::min(g[xy ? 1 : 0], g[xy ? 3 : 2]);
		y1 = std::max(g[xy ? 1 : 0], g[xy ? 3 : 2]);
	}

	PointF center() const
	{
		double x0, y0, x1, y1;
		bounds(x0, y0, x1, y1);
		return { (x0 + x1) / 2, (y0 + y1) / 2 };
	}

	// whether pixel (x, y), the unit square from (x, y) to (x + 1, y + 1), belongs to the region
	bool holds(int x, int y) const
	{
		double x0, y0, x1, y1;
		bounds(x0, y0, x1, y1);
		double cx = x + 0.5, cy = y + 0.5;
		switch (type) {
		case RoiRect:
			return cx >= x0 && cx <= x1 && cy >= y0 && cy <= y1;
		case RoiEllipse: {
			double rx = (x1 - x0) / 2, ry = (y1 - y0) / 2;
			if (rx <= 0 || ry <= 0)
				return false;
			double dx = (cx - x0 - rx) / rx, dy = (cy - y0 - ry) / ry;
			return dx * dx + dy * dy <= 1;
		}
		case RoiLine: {
			if ((x == floor(g[0]) && y == floor(g[1])) || (x == floor(g[2]) && y == floor(g[3])))
				return true;
			// the part of the segment inside the open square, by its parameter t in [0, 1]
			double t0 = 0, t1 = 1;
			return clip(g[0], g[2] - g[0], x, t0, t1) && clip(g[1], g[3] - g[1], y, t0, t1) && t0 < t1;
		}
		default:
			return x == floor(g[0]) && y == floor(g[1]);
		}
	}

	// narrows [t0, t1] to where start + t * delta lies strictly between lo and lo + 1; a segment
	// along one axis lies in the pixels holding its points, a grid line included
	static bool clip(double start, double delta, double lo, double& t0, double& t1)
	{
		if (delta == 0)
			return start >= lo && start < lo + 1;
		double ta = (lo - start) / delta, tb = (lo + 1 - start) / delta;
		t0 = std::max(t0, std::min(ta, tb));
		t1 = std::min(t1, std::max(ta, tb));
		return true;
	}

	// opens an export file, NULL when it cannot be written, and gives the export's size: the last
	// reduced frame, else the region's extent from the origin
	FILE* openExport(const char* fname, int& width, int& height) const
	{
		double x0, y0, x1, y1;
		bounds(x0, y0, x1, y1);
		width = frameWidth > 0 ? frameWidth : (int)std::max(0.0, ceil(x1));
		height = frameWidth > 0 ? frameHeight : (int)std::max(0.0, ceil(y1));
		return fopen(fname, "w");
	}

	// the statistics of one frame (row-major) over the region's pixels inside it
	void reduce(int32_t width, int32_t height, const double* data)
	{
		double x0, y0, x1, y1;
		bounds(x0, y0, x1, y1);
		frameWidth = width;
		frameHeight = height;
		Stats s;
		std::vector<double> values;
		for (int y = (int)std::max(0.0, floor(y0)); y <= std::min(height - 1.0, floor(y1)); y++)
			for (int x = (int)std::max(0.0, floor(x0)); x <= std::min(width - 1.0, floor(x1)); x++) {
				if (!holds(x, y))
					continue;
				double v = data[y * width + x];
				if (values.empty() || v < s.minValue)
					s.minValue = v, s.minPosition = { x, y };
				if (values.empty() || v > s.maxValue)
					s.maxValue = v, s.maxPosition = { x, y };
				values.push_back(v);
				s.sum += v;
			}
		if (!values.empty()) {
			s.numPixels = (uint32_t)values.size();
			s.mean = s.sum / s.numPixels;
			double squares = 0;
			for (double v : values)
				squares += (v - s.mean) * (v - s.mean);
			s.standardDeviation = sqrt(squares / s.numPixels);
			PointF c = center();
			if (c.x >= 0 && c.x < width && c.y >= 0 && c.y < height)
				s.centerValue = data[(int)c.y * width + (int)c.x];
		}
		stats = s;
	}
};

struct RoiList : Counted
{
	std::vector<Roi*> rois;
	uint32_t added = 0;
	~RoiList() { for (Roi* r : rois) release(r); }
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

// a region with its geometry, appended to the list and named from its type and the count of adds
static Roi* addRoi(RoiList* list, int32_t type, double a, double b, double c, double d)
{
	Roi* r = new Roi();
	r->type = type;
	r->g[0] = a, r->g[1] = b, r->g[2] = c, r->g[3] = d;
	r->name = std::string(roiTypeNames[type]) + " " + std::to_string(++list->added);
	list->rois.push_back(r);
	return Counted::retain(r);
}

// one line of a region list file: type, geometry, emissivity, distance, the use flags, the name
static Roi* parseRoi(const std::string& line)
{
	std::istringstream in(line);
	std::string typeName;
	Roi* r = new Roi();
	in >> typeName >> r->g[0] >> r->g[1] >> r->g[2] >> r->g[3] >> r->emissivity >> r->distance >> r->useEmissivity >> r->useDistance;
	r->type = (int32_t)(std::find(roiTypeNames, roiTypeNames + RoiTypeCount, typeName) - roiTypeNames);
	if (!in || r->type == RoiTypeCount || in.get() != ' ') {
		delete r;
		return nullptr;
	}
	std::getline(in, r->name);
	return r;
}

static std::string xmlEscaped(const std::string& text)
{
	std::string out;
	for (char c : text)
		out += c == '&' ? "&amp;" : c == '<' ? "&lt;" : c == '>' ? "&gt;" : c == '"' ? "&quot;" : std::string(1, c);
	return out;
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
#define SET_PRESET_FIELD(type, name, initial) if (field == "preset" #name) return slot < std::size(si->presets) && assign(value, si->presets[slot].name);
	SOURCE_FIELDS(SET_SOURCE_FIELD)
	PRESET_FIELDS(SET_PRESET_FIELD)
	return false;
}

RoiList* fnvreduceRoiList_Alloc() { return new RoiList(); }
void fnvreduceRoiList_Free(RoiList* list) { Counted::release(list); }
uint32_t fnvreduceRoiList_size(RoiList* list) { return (uint32_t)list->rois.size(); }

Roi* fnvreduceRoiList_at(RoiList* list, uint32_t pos)
{
	return pos < list->rois.size() ? Counted::retain(list->rois[pos]) : nullptr;
}

void fnvreduceRoiList_Remove(RoiList* list, Roi* roi)
{
	auto it = std::find(list->rois.begin(), list->rois.end(), roi);
	if (it != list->rois.end()) {
		list->rois.erase(it);
		Counted::release(roi);
	}
}

void fnvreduceRoiList_RemoveAll(RoiList* list)
{
	for (Roi* r : list->rois)
		Counted::release(r);
	list->rois.clear();
}

Roi* fnvreduceRoiList_AddCursor(RoiList* list, PointF pt) { return addRoi(list, RoiCursor, pt.x, pt.y, pt.x, pt.y); }
Roi* fnvreduceRoiList_AddRect(RoiList* list, RectF r) { return addRoi(list, RoiRect, r.top, r.left, r.bottom, r.right); }
Roi* fnvreduceRoiList_AddLine(RoiList* list, PointF start, PointF end) { return addRoi(list, RoiLine, start.x, start.y, end.x, end.y); }
Roi* fnvreduceRoiList_AddEllipse(RoiList* list, RectF r) { return addRoi(list, RoiEllipse, r.top, r.left, r.bottom, r.right); }

bool fnvreduceRoiList_Save(RoiList* list, const char* fname)
{
	FILE* f = fopen(fname, "w");
	if (!f)
		return false;
	for (Roi* r : list->rois)
		fprintf(f, "%s %.17g %.17g %.17g %.17g %.17g %.17g %d %d %s\n", roiTypeNames[r->type], r->g[0], r->g[1], r->g[2], r->g[3],
			r->emissivity, r->distance, r->useEmissivity, r->useDistance, r->name.c_str());
	return fclose(f) == 0;
}

bool fnvreduceRoiList_Load(RoiList* list, const char* fname)
{
	std::ifstream in(fname);
	if (!in)
		return false;
	RoiList loaded;
	for (std::string line; std::getline(in, line);) {
		if (line.empty())
			continue;
		Roi* r = parseRoi(line);
		if (!r)
			return false;
		loaded.rois.push_back(r);
	}
	if (in.bad())
		return false;
	std::swap(list->rois, loaded.rois);
	return true;
}

// host part: reduces one frame (width by height doubles, row-major) over every region of the list
void fnvreduceRoiList_Reduce(RoiList* list, int32_t width, int32_t height, const double* data)
{
	for (Roi* r : list->rois)
		r->reduce(width, height, data);
}

void fnvreduceRoi_Free(Roi* r) { Counted::release(r); }
char* fnvreduceRoi_name(Roi* r) { return copyString(r->name); }
int32_t fnvreduceRoi_type(Roi* r) { return r->type; }
double fnvreduceRoi_emissivity(Roi* r) { return r->emissivity; }
void fnvreduceRoi_setEmissivity(Roi* r, double value) { r->emissivity = value; }
double fnvreduceRoi_distance(Roi* r) { return r->distance; }
void fnvreduceRoi_setDistance(Roi* r, double value) { r->distance = value; }
bool fnvreduceRoi_useEmissivity(Roi* r) { return r->useEmissivity; }
void fnvreduceRoi_setUseEmissivity(Roi* r, bool value) { r->useEmissivity = value; }
bool fnvreduceRoi_useDistance(Roi* r) { return r->useDistance; }
void fnvreduceRoi_setUseDistance(Roi* r, bool value) { r->useDistance = value; }
double fnvreduceRoi_mean(Roi* r) { return r->stats.mean; }
double fnvreduceRoi_sum(Roi* r) { return r->stats.sum; }
double fnvreduceRoi_standardDeviation(Roi* r) { return r->stats.standardDeviation; }
double fnvreduceRoi_minValue(Roi* r) { return r->stats.minValue; }
double fnvreduceRoi_maxValue(Roi* r) { return r->stats.maxValue; }
uint32_t fnvreduceRoi_numPixels(Roi* r) { return r->stats.numPixels; }
Point fnvreduceRoi_minPosition(Roi* r) { return r->stats.minPosition; }
Point fnvreduceRoi_maxPosition(Roi* r) { return r->stats.maxPosition; }
double fnvreduceRoi_centerValue(Roi* r) { return r->stats.centerValue; }
PointF fnvreduceRoi_centerPosition(Roi* r) { return r->center(); }
double fnvreduceRoi_pixelArea(Roi* r) { return r->stats.numPixels; }
bool fnvreduceRoi_areaValid(Roi* r) { return r->type == RoiRect || r->type == RoiEllipse; }
bool fnvreduceRoi_lengthValid(Roi* r) { return r->type == RoiLine; }

double fnvreduceRoi_area(Roi* r)
{
	double x0, y0, x1, y1;
	r->bounds(x0, y0, x1, y1);
	return r->type == RoiRect ? (x1 - x0) * (y1 - y0) : r->type == RoiEllipse ? M_PI / 4 * (x1 - x0) * (y1 - y0) : 0;
}

double fnvreduceRoi_length(Roi* r)
{
	return r->type == RoiLine ? hypot(r->g[2] - r->g[0], r->g[3] - r->g[1]) : 0;
}

bool fnvreduceRoi_ExportSvg(Roi* r, const char* fname)
{
	int width, height;
	FILE* f = r->openExport(fname, width, height);
	if (!f)
		return false;
	double x0, y0, x1, y1;
	r->bounds(x0, y0, x1, y1);
	PointF c = r->center();
	static const char* const elements[RoiTypeCount] = { "rect", "ellipse", "line", "circle" };
	fprintf(f, "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"%d\" height=\"%d\">\n<%s ", width, height, elements[r->type]);
	if (r->type == RoiRect)
		fprintf(f, "x=\"%g\" y=\"%g\" width=\"%g\" height=\"%g\"", x0, y0, x1 - x0, y1 - y0);
	else if (r->type == RoiEllipse)
		fprintf(f, "cx=\"%g\" cy=\"%g\" rx=\"%g\" ry=\"%g\"", c.x, c.y, (x1 - x0) / 2, (y1 - y0) / 2);
	else if (r->type == RoiLine)
		fprintf(f, "x1=\"%g\" y1=\"%g\" x2=\"%g\" y2=\"%g\"", r->g[0], r->g[1], r->g[2], r->g[3]);
	else
		fprintf(f, "cx=\"%g\" cy=\"%g\" r=\"1\"", c.x, c.y);
	fprintf(f, " fill=\"none\" stroke=\"red\"><title>%s</title></%s>\n</svg>\n", xmlEscaped(r->name).c_str(), elements[r->type]);
	return fclose(f) == 0;
}

bool fnvreduceRoi_ExportBitmask(Roi* r, const char* fname)
{
	int width, height;
	FILE* f = r->openExport(fname, width, height);
	if (!f)
		return false;
	fprintf(f, "P1\n%d %d\n", width, height);
	for (int y = 0; y < height; y++)
		for (int x = 0; x < width; x++)
			fprintf(f, "%d%c", r->holds(x, y) ? 1 : 0, x + 1 < width ? ' ' : '\n');
	return fclose(f) == 0;
}

}
