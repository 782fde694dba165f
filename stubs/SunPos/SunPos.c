/* Stand-in for SunPos.dll, the native sun position library that EvdeFen's SunposService calls
   (calculate_spa) and that is not in the project. Written from its caller: for a local date and
   time, time zone, place and air, it computes the topocentric sun position (zenith angle with
   refraction, azimuth eastward from north and westward from south), the incidence angle on a
   surface (spa_function 1 or 3) and the local hours of transit, sunrise and sunset (2 or 3;
   -99999 when the sun does not rise or set). Low-precision solar theory (mean elements with the
   equation of centre), about 0.01 degree. */
#include <math.h>

#define RAD (M_PI / 180.0)

static double limit360(double a) { a = fmod(a, 360.0); return a < 0 ? a + 360.0 : a; }

/* Apparent right ascension and declination (degrees), distance (AU), apparent sidereal time at
   Greenwich (degrees) and equation of time (minutes) for a Julian day in UT. */
static void sun_at(double jd, double delta_t, double *ra, double *dec, double *r, double *gst, double *eot)
{
    double t = (jd + delta_t / 86400.0 - 2451545.0) / 36525.0;
    double l0 = limit360(280.46646 + 36000.76983 * t + 0.0003032 * t * t);
    double m = limit360(357.52911 + 35999.05029 * t - 0.0001537 * t * t);
    double e = 0.016708634 - 0.000042037 * t - 0.0000001267 * t * t;
    double c = (1.914602 - 0.004817 * t - 0.000014 * t * t) * sin(m * RAD)
             + (0.019993 - 0.000101 * t) * sin(2 * m * RAD) + 0.000289 * sin(3 * m * RAD);
    double om = 125.04 - 1934.136 * t;
    double lambda = l0 + c - 0.00569 - 0.00478 * sin(om * RAD);
    double eps = 23.0 + 26.0 / 60.0 + (21.448 - 46.815 * t - 0.00059 * t * t + 0.001813 * t * t * t) / 3600.0
               + 0.00256 * cos(om * RAD);
    double dpsi = -17.2 / 3600.0 * sin(om * RAD);
    double tu = (jd - 2451545.0) / 36525.0;

    *r = 1.000001018 * (1 - e * e) / (1 + e * cos((m + c) * RAD));
    *ra = limit360(atan2(cos(eps * RAD) * sin(lambda * RAD), cos(lambda * RAD)) / RAD);
    *dec = asin(sin(eps * RAD) * sin(lambda * RAD)) / RAD;
    *gst = limit360(280.46061837 + 360.98564736629 * (jd - 2451545.0) + 0.000387933 * tu * tu
                    + dpsi * cos(eps * RAD));
    *eot = l0 - 0.0057183 - *ra + dpsi * cos(eps * RAD);
    *eot = (*eot - 360.0 * floor((*eot + 180.0) / 360.0)) * 4.0;
}

static double julian_day(int year, int month, double day)
{
    if (month < 3) { year--; month += 12; }
    int a = year / 100;
    return floor(365.25 * (year + 4716)) + floor(30.6001 * (month + 1)) + day + 2 - a + a / 4 - 1524.5;
}

short calculate_spa(int spa_year, int spa_month, int spa_day, int spa_hour, int spa_minute, int spa_second,
                    float delta_t, float timezone, float longitude, float latitude, float elevation,
                    float pressure, float temperature, float slope, float azm_rotation, float atmos_refract,
                    int spa_function, double *zenith, double *azimuth180, double *azimuth, double *incidence,
                    double *suntransit, double *sunrise, double *sunset)
{
    double ra, dec, r, gst, eot;
    double hours = spa_hour + spa_minute / 60.0 + spa_second / 3600.0 - timezone;
    double jd = julian_day(spa_year, spa_month, spa_day + hours / 24.0);
    double phi = latitude * RAD;
    sun_at(jd, delta_t, &ra, &dec, &r, &gst, &eot);

    /* parallax of the observer on the spheroid at the given elevation (metres) */
    double xi = 8.794 / 3600.0 / r * RAD;
    double u = atan(0.99664719 * tan(phi));
    double x = cos(u) + elevation / 6378140.0 * cos(phi);
    double y = 0.99664719 * sin(u) + elevation / 6378140.0 * sin(phi);
    double h = limit360(gst + longitude - ra) * RAD;
    double d = dec * RAD;
    double dra = atan2(-x * sin(xi) * sin(h), cos(d) - x * sin(xi) * cos(h));
    double dt = atan2((sin(d) - y * sin(xi)) * cos(dra), cos(d) - x * sin(xi) * cos(h));
    double ht = h - dra;

    double e0 = asin(sin(phi) * sin(dt) + cos(phi) * cos(dt) * cos(ht)) / RAD;
    double de = 0;
    if (e0 >= -(0.26667 + atmos_refract))
        de = pressure / 1010.0 * 283.0 / (273.0 + temperature) * 1.02 / (60.0 * tan((e0 + 10.3 / (e0 + 5.11)) * RAD));
    *zenith = 90.0 - (e0 + de);

    double astro = atan2(sin(ht), cos(ht) * sin(phi) - tan(dt) * cos(phi)) / RAD;
    *azimuth180 = astro;
    *azimuth = limit360(astro + 180.0);

    if (spa_function == 1 || spa_function == 3)
        *incidence = acos(cos(*zenith * RAD) * cos(slope * RAD)
                          + sin(slope * RAD) * sin(*zenith * RAD) * cos((astro - azm_rotation) * RAD)) / RAD;

    if (spa_function == 2 || spa_function == 3)
    {
        /* transit from the equation of time at local noon, refined once at the transit itself */
        double transit = 12.0;
        for (int i = 0; i < 2; i++)
        {
            sun_at(julian_day(spa_year, spa_month, spa_day + (transit - timezone) / 24.0), delta_t, &ra, &dec, &r, &gst, &eot);
            transit = 12.0 + timezone - longitude / 15.0 - eot / 60.0;
        }
        *suntransit = transit;
        /* sunrise (-1) and sunset (+1): hour angle of the refracted upper limb, with the
           declination taken again at the time found */
        for (int k = -1; k <= 1; k += 2)
        {
            double *out = k < 0 ? sunrise : sunset, at = transit;
            for (int i = 0; i < 2 && at != -99999; i++)
            {
                sun_at(julian_day(spa_year, spa_month, spa_day + (at - timezone) / 24.0), delta_t, &ra, &dec, &r, &gst, &eot);
                double cosh0 = (sin(-(0.26667 + atmos_refract) * RAD) - sin(phi) * sin(dec * RAD)) / (cos(phi) * cos(dec * RAD));
                at = fabs(cosh0) > 1 ? -99999 : transit + k * acos(cosh0) / RAD / 15.0;
            }
            *out = at;
        }
    }
    return 0;
}
