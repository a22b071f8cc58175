/*
 * Stand-in for DLL_LHDW32.dll, which can't be had: XingDi_SCX computes a line of
 * position on the WGS84 ellipsoid. Built with gcc by src/XingDiSCX.csproj off Windows.
 */
#include <math.h>
#include <stdlib.h>

#define WGS84_A 6378137.0
#define WGS84_E2 6.69437999014e-3
#define LIGHT_SPEED 299792458.0
#define DEG (M_PI / 180.0)
#define STEP 0.1

static double S[3], W[3], G[3], K;
static double *lop;

/* {longitude deg, latitude deg, height m} to Earth-centred, Earth-fixed metres */
static void ecef(double lon, double lat, double h, double *p)
{
    double sin_lat = sin(lat * DEG), cos_lat = cos(lat * DEG);
    double n = WGS84_A / sqrt(1 - WGS84_E2 * sin_lat * sin_lat);
    p[0] = (n + h) * cos_lat * cos(lon * DEG);
    p[1] = (n + h) * cos_lat * sin(lon * DEG);
    p[2] = (n * (1 - WGS84_E2) + h) * sin_lat;
}

static double dist(const double *a, const double *b)
{
    return sqrt((a[0] - b[0]) * (a[0] - b[0]) + (a[1] - b[1]) * (a[1] - b[1]) + (a[2] - b[2]) * (a[2] - b[2]));
}

/* D(X) = |X-S| + |S-W| - |X-G| */
static double dto_path(const double *x)
{
    return dist(x, S) + dist(S, W) - dist(x, G);
}

/* D(X) - D(P) - c (target_dto - ref_dto) for an emitter at height 0 */
static double residual(double lon, double lat)
{
    double x[3];
    ecef(lon, lat, 0, x);
    return dto_path(x) - K;
}

/* narrows a sign change of the residual in [a, b] at latitude lat to well under 0.001 deg */
static double root(double a, double b, double fa, double lat)
{
    while (b - a > 1e-6) {
        double m = (a + b) / 2, fm = residual(m, lat);
        if ((fm < 0) == (fa < 0)) { a = m; fa = fm; } else b = m;
    }
    return (a + b) / 2;
}

void XingDi_SCX(double *main_sat_pos, double *wx_rec_pos, double *cdb_rec_pos, double *ref_pos,
                double *Zone, double target_dto, double ref_dto, double **LOP_Value, int *LOP_Len)
{
    double P[3], fa;
    int i, j, n_lat = (int)floor((Zone[3] - Zone[2]) / STEP + 1e-9) + 1, found;

    S[0] = main_sat_pos[0]; S[1] = main_sat_pos[1]; S[2] = main_sat_pos[2];
    ecef(wx_rec_pos[0], wx_rec_pos[1], wx_rec_pos[2], W);
    ecef(cdb_rec_pos[0], cdb_rec_pos[1], cdb_rec_pos[2], G);
    ecef(ref_pos[0], ref_pos[1], ref_pos[2], P);
    K = dto_path(P) + LIGHT_SPEED * (target_dto - ref_dto);

    free(lop);
    lop = malloc(sizeof(double) * 3 * (n_lat > 0 ? n_lat : 1));
    *LOP_Len = 0;
    for (i = 0; i < n_lat; i++) {
        double lat = Zone[2] + i * STEP, *rec = lop + *LOP_Len * 3;
        if (fabs(lat) > 90)
            continue;
        rec[0] = lat; rec[1] = -1; rec[2] = -1;
        found = 0;
        fa = residual(Zone[0], lat);
        for (j = 0; found < 2 && Zone[0] + j * STEP < Zone[1]; j++) {
            double a = Zone[0] + j * STEP, b = fmin(a + STEP, Zone[1]), fb = residual(b, lat);
            if ((fa < 0) != (fb < 0))
                rec[1 + found++] = root(a, b, fa, lat);
            fa = fb;
        }
        if (found)
            (*LOP_Len)++;
    }
    *LOP_Value = lop;
}
