/*
 * Holds the state of an asset conversion panel as plain auto-properties with no change
 * notification of their own: conversion option flags, button and visibility states, a list of
 * conversion details, a service node and log text. Only the three material-detection flags take
 * starting values from the shared material library; the rest start at type defaults.
 */
namespace ZENVELOR.WPFControls.Model
{
    using System.Collections.ObjectModel;
    using System.Windows;
    using static BridaNex.Helper;
    using DrasaVan.BusinessLayer.Settings;
    using DrasaVan.DataAccessLayer.Framework;

    public class CalculationAssetModel
    {
        public bool IsConvertRadiance { get; set; }
        public bool IsConvertToGPU { get; set; }
        public bool IsModelPlanview { get; set; }
        public bool IsCreateProposed { get; set; }
        /// <summary>
        /// These defaults are read once per instance when it is created, so later changes to the
        /// library setting are not seen here, and setting this property does not write back to the
        /// library.
        /// </summary>
        public bool IsUseMaterialTable { get; set; } = MaterialLibrary.Instance.UseUserMaterialsMap;
        public bool IsDetectInteriorSurface { get; set; } = MaterialLibrary.Instance.DetectInteriorSurfaces;
        public bool IsDetectWindowFrames { get; set; } = MaterialLibrary.Instance.DetectWindowFrames;
        public bool IsConvertButtonEnable { get; set; }
        public Visibility CancelConversionVisibility { get; set; }
        public Visibility ClearSurroundingCacheVisibility { get; set; }
        public ObservableCollection<ConvertDetails> ConvertDetailsList { get; set; }
        public ServiceNode ServiceNodeType { get; set; }
        public string LogText { get; set; }
    }
}
