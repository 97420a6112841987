/* Stand-in for DoasGome.dll, the program's native helper (built as libDoasGome.so, which Mono
 * loads for DllImport("DoasGome.dll")).
 *
 * GetSZA computes the solar position for a date and place with a standard low-precision solar
 * ephemeris (mean longitude and anomaly, ecliptic longitude, obliquity, sidereal time; about
 * 0.01 degree). The date is a JulianDateTime value of the program, whose day count starts at
 * 2440588.75 on 1 January 1970 00:00 (the true Julian date is 1.25 days less); the longitude is
 * given positive to the west, as the caller passes it. SAZ is measured from north through east.
 * LZA / LAZ, the line-of-sight angles, are those of an instrument looking to the zenith: 0.
 *
 * The LV1* functions stand in for the reader of GOME Level-1 satellite files. They read a small
 * plain-text file instead, one record per line, numbers separated by blanks ('#' starts a
 * comment line):
 *   VERSION <text>                          file version
 *   SATELLITE <height> <earth radius>
 *   PMD <pmd per pixel> <values per pmd>
 *   BAND <number> <name> <channels>         number as BandType (0 = 1A, 1 = 1B, 2 = 2A, ...)
 *   WAVELENGTH <band> <channels values>
 *   FRAUNHOFER <band> <channels values>
 *   FRAUNHOFERERROR <band> <channels values>
 *   PIXEL <days since 1950-01-01> <ms of day> <solar zenith angle> <10 values: 5 lat/lon pairs>
 *   SPECTRUM <band> <channels values>        of the last PIXEL
 *   ERROR <band> <channels values>           of the last PIXEL
 *   PMDVALUES <pmd per pixel * values per pmd values>   of the last PIXEL
 * The other functions return what the file holds for the current band and pixel.
 */
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_BANDS 10
#define MAX_PIXELS 4096
#define RAD (M_PI / 180.0)

typedef struct { double sza, coords[10], *spectrum[MAX_BANDS], *error[MAX_BANDS], *pmd; int date, time; } Pixel;

typedef struct {
	char version[64], name[MAX_BANDS][32];
	int channels[MAX_BANDS], band, pixel, pixels, pmdPerPixel, valuesPerPmd;
	double height, radius, *wavelength[MAX_BANDS], *fraunhofer[MAX_BANDS], *fraunhoferError[MAX_BANDS];
	Pixel pixel_[MAX_PIXELS];
} Level1;

typedef struct { double SAZ, SZA, LAZ, LZA; } SZAResult;

int GetSZA(double julian, double latitude, double longitudeWest, SZAResult *result)
{
	double n = julian - 1.25 - 2451545.0;
	double L = fmod(280.460 + 0.9856474 * n, 360.0);
	double g = fmod(357.528 + 0.9856003 * n, 360.0) * RAD;
	double lambda = (L + 1.915 * sin(g) + 0.020 * sin(2 * g)) * RAD;
	double eps = (23.439 - 0.0000004 * n) * RAD;
	double ra = atan2(cos(eps) * sin(lambda), cos(lambda));
	double dec = asin(sin(eps) * sin(lambda));
	double gmst = fmod(280.46061837 + 360.98564736629 * n, 360.0);
	double ha = (gmst - longitudeWest) * RAD - ra;
	double lat = latitude * RAD;
	double cosz = sin(lat) * sin(dec) + cos(lat) * cos(dec) * cos(ha);
	double az = atan2(-sin(ha), tan(dec) * cos(lat) - sin(lat) * cos(ha)) / RAD;
	if (cosz > 1) cosz = 1;
	if (cosz < -1) cosz = -1;
	result->SZA = acos(cosz) / RAD;
	result->SAZ = az < 0 ? az + 360.0 : az;
	result->LZA = 0.0;
	result->LAZ = 0.0;
	return 1;
}

/* reads count numbers after the record word into a new array */
static double *values(char *rest, int count)
{
	double *v = calloc(count > 0 ? count : 1, sizeof(double));
	int i;
	for (i = 0; i < count; i++)
		v[i] = strtod(rest, &rest);
	return v;
}

static void freeLevel1(Level1 *f)
{
	int b, p;
	for (b = 0; b < MAX_BANDS; b++) {
		free(f->wavelength[b]); free(f->fraunhofer[b]); free(f->fraunhoferError[b]);
		for (p = 0; p < f->pixels; p++) { free(f->pixel_[p].spectrum[b]); free(f->pixel_[p].error[b]); }
	}
	for (p = 0; p < f->pixels; p++) free(f->pixel_[p].pmd);
	free(f);
}

void *LV1Open(const char *fileName, int band)
{
	FILE *in = fopen(fileName, "r");
	char line[65536], word[32], *rest;
	Level1 *f;
	Pixel *p = NULL;
	int b, n;
	if (in == NULL)
		return NULL;
	f = calloc(1, sizeof(Level1));
	while (fgets(line, sizeof line, in)) {
		if (line[0] == '#' || sscanf(line, "%31s%n", word, &n) != 1)
			continue;
		rest = line + n;
		if (!strcmp(word, "VERSION")) sscanf(rest, " %63[^\n]", f->version);
		else if (!strcmp(word, "SATELLITE")) sscanf(rest, "%lf %lf", &f->height, &f->radius);
		else if (!strcmp(word, "PMD")) sscanf(rest, "%d %d", &f->pmdPerPixel, &f->valuesPerPmd);
		else if (!strcmp(word, "BAND")) {
			char name[32];
			int channels;
			if (sscanf(rest, "%d %31s %d", &b, name, &channels) == 3 && b >= 0 && b < MAX_BANDS) {
				strcpy(f->name[b], name);
				f->channels[b] = channels;
			}
		} else if (!strcmp(word, "PIXEL") && f->pixels < MAX_PIXELS) {
			p = &f->pixel_[f->pixels++];
			p->date = (int)strtol(rest, &rest, 10);
			p->time = (int)strtol(rest, &rest, 10);
			p->sza = strtod(rest, &rest);
			for (n = 0; n < 10; n++) p->coords[n] = strtod(rest, &rest);
		} else if (!strcmp(word, "PMDVALUES") && p != NULL)
			p->pmd = values(rest, f->pmdPerPixel * f->valuesPerPmd);
		else {
			b = (int)strtol(rest, &rest, 10);
			if (b < 0 || b >= MAX_BANDS) continue;
			n = f->channels[b];
			if (!strcmp(word, "WAVELENGTH")) f->wavelength[b] = values(rest, n);
			else if (!strcmp(word, "FRAUNHOFER")) f->fraunhofer[b] = values(rest, n);
			else if (!strcmp(word, "FRAUNHOFERERROR")) f->fraunhoferError[b] = values(rest, n);
			else if (!strcmp(word, "SPECTRUM") && p != NULL) p->spectrum[b] = values(rest, n);
			else if (!strcmp(word, "ERROR") && p != NULL) p->error[b] = values(rest, n);
		}
	}
	fclose(in);
	if (band < 0 || band >= MAX_BANDS || f->channels[band] <= 0 || f->pixels <= 0) {
		freeLevel1(f);
		return NULL;
	}
	f->band = band;
	return f;
}

void LV1Close(Level1 *f) { if (f) freeLevel1(f); }
int LV1GetBand(Level1 *f) { return f->band; }
void LV1SetBand(Level1 *f, int band) { if (band >= 0 && band < MAX_BANDS && f->channels[band] > 0) f->band = band; }
/* strings handed to a managed string are freed by the marshaller: return heap copies */
char *LV1GetBandName(Level1 *f) { return strdup(f->name[f->band]); }
char *LV1GetFileVersion(Level1 *f) { return strdup(f->version); }
int LV1GetCurrentPixel(Level1 *f) { return f->pixel; }
void LV1SetCurrentPixel(Level1 *f, int pixel) { if (pixel >= 0 && pixel < f->pixels) f->pixel = pixel; }
int LV1NextPixel(Level1 *f, int step)
{
	if (f->pixel + step < 0 || f->pixel + step >= f->pixels)
		return 0;
	f->pixel += step;
	return 1;
}
int LV1GetUTCDate(Level1 *f) { return f->pixel_[f->pixel].date; }
int LV1GetUTCTime(Level1 *f) { return f->pixel_[f->pixel].time; }
int LV1GetPixelsPerOrbit(Level1 *f) { return f->pixels; }
int LV1GetDetectorChannels(Level1 *f) { return f->channels[f->band]; }
int LV1GetPMDPerPixel(Level1 *f) { return f->pmdPerPixel; }
int LV1GetValuesPerPMD(Level1 *f) { return f->valuesPerPmd; }
double LV1GetSatelliteHeight(Level1 *f) { return f->height; }
double LV1GetEarthRadius(Level1 *f) { return f->radius; }
double LV1GetSolarZenithAngle(Level1 *f) { return f->pixel_[f->pixel].sza; }
void LV1GetCoordinates(Level1 *f, double *coords) { memcpy(coords, f->pixel_[f->pixel].coords, 10 * sizeof(double)); }

static void copy(const double *from, double *to, int count)
{
	if (from) memcpy(to, from, count * sizeof(double));
	else memset(to, 0, count * sizeof(double));
}

void LV1GetCurrentSpectrum(Level1 *f, double *s) { copy(f->pixel_[f->pixel].spectrum[f->band], s, f->channels[f->band]); }
void LV1GetCurrentSpectrumError(Level1 *f, double *s) { copy(f->pixel_[f->pixel].error[f->band], s, f->channels[f->band]); }
void LV1GetCurrentSpectrumWavelength(Level1 *f, double *s) { copy(f->wavelength[f->band], s, f->channels[f->band]); }
void LV1GetFraunhoferSpectrum(Level1 *f, double *s) { copy(f->fraunhofer[f->band], s, f->channels[f->band]); }
void LV1GetFraunhoferSpectrumError(Level1 *f, double *s) { copy(f->fraunhoferError[f->band], s, f->channels[f->band]); }
void LV1GetFraunhoferSpectrumWavelength(Level1 *f, double *s) { copy(f->wavelength[f->band], s, f->channels[f->band]); }
void LV1GetCurrentPMD(Level1 *f, double *pmd) { copy(f->pixel_[f->pixel].pmd, pmd, f->pmdPerPixel * f->valuesPerPmd); }
