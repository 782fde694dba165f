/*
 * Holds a site's name, latitude, longitude and timezone. A factory fills in fixed coordinates for
 * three city names, and ToString joins labelled fields with '#'.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace DrasaVan.DataAccessLayer.Framework
{
    [Serializable, ProtoContract]
    public struct LocationDetails
    {
        [ProtoMember(1)]
        public string Location;

        [ProtoMember(2)]
        public double Latitude;

        [ProtoMember(3)]
        public double Longitude;

        [ProtoMember(4)]
        public double Timezone;

        public static LocationDetails CreateTALDETECLocation(string location)
        {
            var l = new LocationDetails();
            l.Location = location;
            // Matching ignores case; any other name, including an empty one, falls through to
            // London and has its name replaced. A null name throws NullReferenceException.
            if (location.Equals("MANCHESTER", StringComparison.OrdinalIgnoreCase))
            {
                l.Latitude = 53.5f;
                l.Longitude = (float) -2.25;
            }
            else if (location.Equals("EDINBURGH", StringComparison.OrdinalIgnoreCase))
            {
                l.Latitude = 56f;
                l.Longitude = (float) -3.2;
            }
            else // default is London
            {
                l.Location = "LONDON".ToUpper();
                l.Latitude = 51.5f;
                l.Longitude = 0;
            }

            l.Timezone = 0; // already with DST (if applicable) 

            return l;
        }

        public override string ToString()
        {
            if (string.IsNullOrWhiteSpace(Location))
            {
                // A blank Location is overwritten with the prompt before formatting, so the field
                // itself changes, not only the output.
                Location = "Please set weather file in Project Settings.";
            }
            var list = new List<string>
            {
                "Location: " + Location,
                $"Latitude: {Latitude:F4}",
                $"Longtitude: {Longitude:F4}",
                $"Timezone: {Timezone}"
            };
            // For the default location this gives "Location: LONDON#Latitude: 51.5000#Longtitude:
            // 0.0000#Timezone: 0".
            return string.Join("#", list);
        }
    }
}
