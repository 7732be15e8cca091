// Stands in for the native library libfnvfile: the imager file writer, as src/file calls it. It reads
// the image size and data type from a ReduceObjects' SourceInfo through libfnvreduce's exports and
// writes a file of its own: a header (magic, width, height, data type, flags, frame count), then the
// frames as they are put.
#include "stub.h"
#include <cstdio>

extern "C" {
void* fnvreduceReduceObjects_GetSourceInfo(void* objs, int createIfDNE);
void fnvreduceSourceInfo_Free(void* si);
uint16_t fnvreduceSourceInfo_imageWidth(void* si);
uint16_t fnvreduceSourceInfo_imageHeight(void* si);
int32_t fnvreduceSourceInfo_dataType(void* si);
}

static const char magic[8] = { 'R', 'L', 'X', 'I', 'M', 'G', '1', 0 };
static const long frameCountOffset = sizeof magic + 2 + 2 + 4 + 4;
enum { SingleImage = 0x10 };

struct ImagerFileWriter : Counted
{
	FILE* file = nullptr;
	uint16_t width = 0, height = 0;
	int32_t dataType = DataTypeError;
	uint32_t flags = 0, numFrames = 0;
};

extern "C" {

ImagerFileWriter* fnvfileImagerFileWriter_Alloc() { return new ImagerFileWriter(); }

void fnvfileImagerFileWriter_Close(ImagerFileWriter* w)
{
	if (!w->file)
		return;
	fseek(w->file, frameCountOffset, SEEK_SET);
	fwrite(&w->numFrames, sizeof w->numFrames, 1, w->file);
	fclose(w->file);
	w->file = nullptr;
}

void fnvfileImagerFileWriter_Free(ImagerFileWriter* w)
{
	fnvfileImagerFileWriter_Close(w);
	Counted::release(w);
}

bool fnvfileImagerFileWriter_Create(ImagerFileWriter* w, const char* fname, void* objs, uint32_t flags)
{
	fnvfileImagerFileWriter_Close(w);
	void* si = fnvreduceReduceObjects_GetSourceInfo(objs, 0);
	if (!si)
		return false;
	w->width = fnvreduceSourceInfo_imageWidth(si);
	w->height = fnvreduceSourceInfo_imageHeight(si);
	w->dataType = fnvreduceSourceInfo_dataType(si);
	fnvreduceSourceInfo_Free(si);
	w->flags = flags;
	w->numFrames = 0;
	if (w->width == 0 || w->height == 0 || dataWidth(w->dataType) == 0 || !(w->file = fopen(fname, "wb")))
		return false;
	fwrite(magic, sizeof magic, 1, w->file);
	fwrite(&w->width, sizeof w->width, 1, w->file);
	fwrite(&w->height, sizeof w->height, 1, w->file);
	fwrite(&w->dataType, sizeof w->dataType, 1, w->file);
	fwrite(&w->flags, sizeof w->flags, 1, w->file);
	fwrite(&w->numFrames, sizeof w->numFrames, 1, w->file);
	return true;
}

bool fnvfileImagerFileWriter_PutFrame(ImagerFileWriter* w, const uint8_t* buf, uint64_t offset, uint32_t size)
{
	if (!w->file || size != (uint32_t)w->width * w->height * dataWidth(w->dataType) || ((w->flags & SingleImage) && w->numFrames > 0)
		|| fwrite(buf + offset, 1, size, w->file) != size)
		return false;
	w->numFrames++;
	return true;
}

bool fnvfileImagerFileWriter_isOpen(ImagerFileWriter* w) { return w->file != nullptr; }
uint16_t fnvfileImagerFileWriter_width(ImagerFileWriter* w) { return w->width; }
uint16_t fnvfileImagerFileWriter_height(ImagerFileWriter* w) { return w->height; }
uint32_t fnvfileImagerFileWriter_numFrames(ImagerFileWriter* w) { return w->numFrames; }
int32_t fnvfileImagerFileWriter_dataType(ImagerFileWriter* w) { return w->dataType; }

}
