/*
 * Records a model's translation history as TranslationDetails entries. Each entry holds a point, a
 * version string, a timestamp and whether a user added it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrasaVan.DataAccessLayer.Framework
{
    public class ModelUserData
    {
        public List<TranslationDetails> TranslationsHistory=new List<TranslationDetails>();
        /// <summary>
        /// Returns the point of the last list entry, or null when the list is empty or that entry
        /// has no point. Earlier entries are never consulted.
        /// </summary>
        public Point3D LastTranslationPoint
        {
            get
            {
                if (TranslationsHistory.Count > 0)
                {
                    var last = TranslationsHistory.Last();
                    if (last.TranslationPoint != null)
                    {
                        return last.TranslationPoint;
                    }
                }
                return null;
            }
        }
    }
    public class TranslationDetails
    {
        public Point3D TranslationPoint { get; set; }
        public bool AddedByUser { get; set; }

        public DateTime Datetime { get; set; } = DateTime.MinValue;

        public string Version { get; set; }=string.Empty;

        public TranslationDetails(Point3D p, string ver, DateTime dt, bool userValue)
        {
            TranslationPoint = p;
            Version = ver;
            Datetime = dt;
            AddedByUser = userValue;
        }
    }
}
