/*
 * Stand-in for Windows' gdi32.dll under Mono, which has none: the four calls that FontBMP's
 * MainForm imports (SelectObject, GetTextMetrics, GetGlyphOutline, DeleteObject), with the glyph
 * work handed to FreeType and fontconfig. FontBMP.exe.config maps gdi32.dll to this library.
 *
 * Under Mono, Graphics.GetHdc() gives libgdiplus's graphics handle and Font.ToHfont() its font
 * handle, so a "DC" here is a graphics handle and a "font" a libgdiplus font.
 */
#include <stdint.h>
#include <string.h>
#include <ft2build.h>
#include FT_FREETYPE_H
#include <fontconfig/fontconfig.h>

#define GDI_ERROR 0xFFFFFFFFu
#define GGO_METRICS 0
#define GGO_GRAY8_BITMAP 6

/* libgdiplus's own exports (GpStatus 0 is Ok). */
extern int GdipGetFamily(void *font, void **family);
extern int GdipGetFamilyName(void *family, uint16_t name[32], uint16_t language);
extern int GdipDeleteFontFamily(void *family);
extern int GdipGetFontSize(void *font, float *size);

typedef struct { int32_t x, y; } POINT;

typedef struct {
	uint32_t gmBlackBoxX, gmBlackBoxY;
	POINT gmptGlyphOrigin;
	int16_t gmCellIncX, gmCellIncY;
} GLYPHMETRICS;

typedef struct {
	int32_t tmHeight, tmAscent, tmDescent, tmInternalLeading, tmExternalLeading;
	int32_t tmAveCharWidth, tmMaxCharWidth, tmWeight, tmOverhang;
	int32_t tmDigitizedAspectX, tmDigitizedAspectY;
	uint16_t tmFirstChar, tmLastChar, tmDefaultChar, tmBreakChar;
	uint8_t tmItalic, tmUnderlined, tmStruckOut, tmPitchAndFamily, tmCharSet;
} TEXTMETRICW;

/* The font selected into each DC, and its FreeType face. */
#define MAX_DC 16
static struct { void *hdc, *hfont; FT_Face face; } dcs[MAX_DC];
static FT_Library library;

/* Opens the file that fontconfig gives for the font's family, at its point size at 96 dpi. */
static FT_Face open_face(void *hfont)
{
	void *family;
	uint16_t name[32];
	char utf8[32 * FC_UTF8_MAX_LEN + 1];
	float points;
	int n = 0, index = 0;
	FcChar8 *file;
	FcResult result;
	FT_Face face = NULL;

	if (GdipGetFamily(hfont, &family) != 0)
		return NULL;
	int ok = GdipGetFamilyName(family, name, 0) == 0 && GdipGetFontSize(hfont, &points) == 0;
	GdipDeleteFontFamily(family);
	if (!ok)
		return NULL;
	for (int i = 0; i < 32 && name[i]; i++)
		n += FcUcs4ToUtf8(name[i], (FcChar8 *)utf8 + n);
	utf8[n] = 0;

	FcPattern *pattern = FcPatternCreate();
	FcPatternAddString(pattern, FC_FAMILY, (const FcChar8 *)utf8);
	FcConfigSubstitute(NULL, pattern, FcMatchPattern);
	FcDefaultSubstitute(pattern);
	FcPattern *match = FcFontMatch(NULL, pattern, &result);
	FcPatternDestroy(pattern);
	if (!match)
		return NULL;
	if (FcPatternGetString(match, FC_FILE, 0, &file) == FcResultMatch) {
		FcPatternGetInteger(match, FC_INDEX, 0, &index);
		if ((library || FT_Init_FreeType(&library) == 0) &&
			FT_New_Face(library, (const char *)file, index, &face) == 0)
			FT_Set_Pixel_Sizes(face, 0, (FT_UInt)(points * 96 / 72 + 0.5f));
	}
	FcPatternDestroy(match);
	return face;
}

static int find_dc(void *hdc)
{
	for (int i = 0; i < MAX_DC; i++)
		if (dcs[i].hdc == hdc)
			return i;
	return -1;
}

/* Selects a font into the DC and returns the one selected before; selecting NULL frees the slot. */
void *SelectObject(void *hdc, void *hobj)
{
	int i = find_dc(hdc);
	if (i < 0 && (i = find_dc(NULL)) < 0)
		return NULL;
	void *before = dcs[i].hfont;
	if (dcs[i].face)
		FT_Done_Face(dcs[i].face);
	dcs[i].hdc = hobj ? hdc : NULL;
	dcs[i].hfont = hobj;
	dcs[i].face = hobj ? open_face(hobj) : NULL;
	return before;
}

/* The handle from Font.ToHfont belongs to the Font under Mono: nothing is freed here. */
int DeleteObject(void *hobj)
{
	return 1;
}

static FT_Face selected_face(void *hdc)
{
	int i = find_dc(hdc);
	return i < 0 ? NULL : dcs[i].face;
}

int GetTextMetrics(void *hdc, TEXTMETRICW *tm)
{
	FT_Face face = selected_face(hdc);
	if (!face)
		return 0;
	FT_Size_Metrics *m = &face->size->metrics;
	memset(tm, 0, sizeof *tm);
	tm->tmAscent = (int32_t)(m->ascender >> 6);
	tm->tmDescent = (int32_t)(-m->descender >> 6);
	tm->tmHeight = tm->tmAscent + tm->tmDescent;
	tm->tmInternalLeading = tm->tmHeight - m->y_ppem;
	tm->tmExternalLeading = (int32_t)(m->height >> 6) > tm->tmHeight ? (int32_t)(m->height >> 6) - tm->tmHeight : 0;
	tm->tmMaxCharWidth = (int32_t)(m->max_advance >> 6);
	tm->tmWeight = (face->style_flags & FT_STYLE_FLAG_BOLD) ? 700 : 400;
	tm->tmItalic = (face->style_flags & FT_STYLE_FLAG_ITALIC) ? 255 : 0;
	tm->tmDigitizedAspectX = tm->tmDigitizedAspectY = 96;
	return 1;
}

/*
 * GGO_METRICS fills gm alone. GGO_GRAY8_BITMAP gives 65 grey levels (0..64) a byte, each row
 * padded to a multiple of 4 bytes: with no buffer it returns the size needed, with one it fills
 * it and returns the size. A glyph with no ink has size 0. The transform is taken as the
 * identity, the only one FontBMP passes.
 */
uint32_t GetGlyphOutline(void *hdc, uint32_t ch, uint32_t format, GLYPHMETRICS *gm,
	uint32_t size, uint8_t *buffer, const void *mat)
{
	FT_Face face = selected_face(hdc);
	if (!face || (format != GGO_METRICS && format != GGO_GRAY8_BITMAP) ||
		FT_Load_Char(face, ch, FT_LOAD_RENDER) != 0)
		return GDI_ERROR;
	FT_GlyphSlot slot = face->glyph;
	FT_Bitmap *bitmap = &slot->bitmap;
	gm->gmBlackBoxX = bitmap->width;
	gm->gmBlackBoxY = bitmap->rows;
	gm->gmptGlyphOrigin.x = slot->bitmap_left;
	gm->gmptGlyphOrigin.y = slot->bitmap_top;
	gm->gmCellIncX = (int16_t)((slot->advance.x + 32) >> 6);
	gm->gmCellIncY = 0;
	if (format == GGO_METRICS)
		return 1;

	uint32_t stride = (bitmap->width + 3) / 4 * 4;
	uint32_t needed = stride * bitmap->rows;
	if (!buffer || size == 0)
		return needed;
	if (size < needed)
		return GDI_ERROR;
	memset(buffer, 0, needed);
	for (uint32_t y = 0; y < bitmap->rows; y++)
		for (uint32_t x = 0; x < bitmap->width; x++)
			buffer[y * stride + x] = (uint8_t)((bitmap->buffer[y * bitmap->pitch + x] * 64 + 127) / 255);
	return needed;
}
