/*
 * Holds the persisted facade settings: numeric min/max ranges per calculation type, colours stored
 * as ARGB integers, display and naming options, and a list of legend definitions. In saved data,
 * each value is identified by its ProtoMember number rather than by its name. DefaultLegends adds
 * a default legend to LegendInfo for each supported calculation type that has none. It resets that
 * type's range fields to match the new stops and reports whether it changed anything. FixOldValues
 * multiplies window-exposure values above 1 by 0.01 and resets the SDA and ASE ranges. Both
 * methods edit LegendInfo in place.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BridaNex;
using static BridaNex.Helper;
using ProtoBuf;
using DrasaVan.BusinessLayer.Settings;

namespace DrasaVan.BusinessLayer.Settings
{
	/// <summary>
	/// The class is marked for .NET serialization and as a protobuf-net contract. Only members with
	/// a ProtoMember number belong to the protobuf contract, so renumbering a member or reusing a
	/// number changes how existing saved settings are read.
	/// </summary>
	[Serializable]
	[ProtoContract]
	public sealed class FacadeSection
	{
		/// <summary>
		/// IsRequired makes protobuf-net write the member even when it equals its type default. A
		/// value deliberately set to zero is therefore stored, instead of being omitted and then
		/// replaced by the field initializer on load.
		/// </summary>
		[ProtoMember(1, IsRequired = true)]
		public double QuadLength = 1;
		[ProtoMember(2)]
		public double VscMinValue;
		/// <summary>
		/// DefaultLegends resets several of these Min/Max pairs when it creates the matching
		/// legend. This pair goes back to 0 and 0.27, the same as its initializers.
		/// </summary>
		[ProtoMember(3, IsRequired = true)]
		public double VscMaxValue = 0.27;
		[ProtoMember(4)]
		public double VscExPrMinValue;
		[ProtoMember(5, IsRequired = true)]
		public double VscExPrMaxValue = 1;
		[ProtoMember(6)]
		public double ApshAnnMinValue;
		/// <summary>
		/// FixOldValues multiplies this pair and the ApshWin pair by 0.01 whenever a value exceeds
		/// 1. Stored values are therefore expected at or below 1, for example 0.25 rather than 25.
		/// </summary>
		[ProtoMember(7, IsRequired = true)]
		public double ApshAnnMaxValue = 0.25;
		[ProtoMember(8)]
		public double ApshWinMinValue;
		[ProtoMember(9, IsRequired = true)]
		public double ApshWinMaxValue = 0.05;
		[ProtoMember(10)]
		public double ApshExPrMinValue;
		[ProtoMember(11, IsRequired = true)]
		public double ApshExPrMaxValue = 1;
		[ProtoMember(12)]
		public double AmnMinValue;
		[ProtoMember(13, IsRequired = true)]
		public double AmnMaxValue = 120;
		[ProtoMember(14)]
		public double AmnExPrMinValue;
		[ProtoMember(15, IsRequired = true)]
		public double AmnExPrMaxValue = 1;
		[ProtoMember(16)]
		public double DFMinValue;
		[ProtoMember(17, IsRequired = true)]
		public double DFMaxValue = 0.05;
		[ProtoMember(18)]
		public double SDAMinValue;
		/// <summary>
		/// FixOldValues overwrites this pair and the ASE pair with 0..2000 and 0..250 on every
		/// call, whatever was loaded.
		/// </summary>
		[ProtoMember(19, IsRequired = true)]
		public double SDAMaxValue = 2000;
		[ProtoMember(20)]
		public double ASEMinValue;
		[ProtoMember(21, IsRequired = true)]
		public double ASEMaxValue = 250;
		[ProtoMember(22, IsRequired = true)]
		public int MeshMaxCount = 8000;
		/// <summary>
		/// Colours are kept as ARGB integers from Color.ToArgb; Color.FromArgb turns them back into
		/// colours.
		/// </summary>
		[ProtoMember(23)]
		public int HighlightCol = Color.Blue.ToArgb();
		[ProtoMember(24, IsRequired = true)]
		public bool ApplyRatioVals = true;
		[ProtoMember(25, IsRequired = true)]
		public bool AutoNaming = true;
		[ProtoMember(26)]
		public string FacadeNamePrefix = "Facade";
		[ProtoMember(27, IsRequired = true)]
		public double Offset = 0.01;
		[ProtoMember(28)]
		public CalculationType Calculation;
		[ProtoMember(29)]
		public double SolarMinValue;
		[ProtoMember(30, IsRequired = true)]
		public double SolarMaxValue = 1000;
		[ProtoMember(31)]
		public double UDIMinValue;
		[ProtoMember(32, IsRequired = true)]
		public double UDIMaxValue = 0.8;
		[ProtoMember(33, IsRequired = true)]
		public int UDIMode = 1; //should always be set to first specialized UDI mode that user wants to calculate
		[ProtoMember(34)]
		public int LegendCalcsSelectedIndex;
		[ProtoMember(35)]
		public int LegendCalcsNGSelectedIndex;
		[ProtoMember(36, IsRequired = true)]
		public double ViewDistanceMinValue = 6;
		[ProtoMember(37, IsRequired = true)]
		public double ViewDistanceMaxValue = 50;
		[ProtoMember(38)]
		public double ViewSightAngleMinValue = 14;
		[ProtoMember(39, IsRequired = true)]
		public double ViewSightAngleMaxValue = 54;
		/// <summary>
		/// DefaultLegends sets this to CrispView when it creates a view legend. Otherwise it lowers
		/// any value above CrispView to CrispView.
		/// </summary>
		[ProtoMember(40, IsRequired = true)]
		public int ViewMode; //restricted to CrispView or RunningViewDistance for creating new facades
		/// <summary>
		/// When DefaultLegends creates the SunlightExposure legend, it sets this and NonGradSDAMode
		/// to CumulativeDaysNumber.
		/// </summary>
		[ProtoMember(41, IsRequired = true)]
		public int SDAMode; //all SunExposureMode are available for calc creation
		[ProtoMember(42)]
		public double SDAMinValueLux;
		[ProtoMember(43, IsRequired = true)]
		public double SDAMaxValueLux = 300;
		[ProtoMember(44)]
		public double SDAMinValueHourPrcent;
		[ProtoMember(45, IsRequired = true)]
		public double SDAMaxValueHourPrcent = 0.5;
		[ProtoMember(46, IsRequired = true)]
		public int NonGradSDAMode; //all SunExposureMode are available for calc creation
		[ProtoMember(47)]
		public double PointInTimeMinValue;
		[ProtoMember(48)]
		public double PointInTimeMaxValue = 500;
		[ProtoMember(49)]
		public double ShadowMinValue = 60;
		[ProtoMember(50, IsRequired = true)]
		public double ShadowMaxValue = 600;
		[ProtoMember(51)]
		public double DDMinValue;
		[ProtoMember(52, IsRequired = true)]
		public double DDMaxValue = 0.0001;

		/// <summary>
		/// This field and NonGradUDIMode carry no ProtoMember number, so they are outside the
		/// protobuf contract declared here. DefaultLegends assigns them together with ViewMode and
		/// UDIMode.
		/// </summary>
		public int NonGradViewMode; //restricted to CrispView or RunningViewDistance for creating new facades
		public int NonGradUDIMode = 1;

		[ProtoMember(53)]
		public double GlareCIEMinValue;
		[ProtoMember(54)]
		public double GlareCIEMaxValue = 500;
		[ProtoMember(55)]
		public double ROLMinValue;
		[ProtoMember(56, IsRequired = true)]
		public double ROLMaxValue = 0.002;
		[ProtoMember(57)]
		public double SGAMinValue;
		[ProtoMember(58, IsRequired = true)]
		public double SGAMaxValue = 1;

		[ProtoMember(59, IsRequired = true)]
		public double DIMinValue;
		[ProtoMember(60, IsRequired = true)]
		public double DIMaxValue = 2000.0;

		[ProtoMember(61, IsRequired = true)]
		public int ROLLossColor = Color.Red.ToArgb();
		[ProtoMember(62, IsRequired = true)]
		public int ROLGainColor = Color.Green.ToArgb();
		[ProtoMember(63, IsRequired = true)]
		public int DDLossColor = Color.Red.ToArgb();
		[ProtoMember(64, IsRequired = true)]
		public int DDGainColor = Color.Green.ToArgb();
		[ProtoMember(65, IsRequired = true)]
		public int AmenityLossColor = Color.Red.ToArgb();
		[ProtoMember(66, IsRequired = true)]
		public int AmenityGainColor = Color.Green.ToArgb();

		[ProtoMember(67, IsRequired = true)]
		public double DIMinValueLux;
		[ProtoMember(68, IsRequired = true)]
		public double DIMaxValueLux = 300.0;
		[ProtoMember(69, IsRequired = true)]
		public int DIMode = 2;
		[ProtoMember(70, IsRequired = true)]
		public int NonGradDIMode = 5;

		[ProtoMember(71)]
		public double SEMinValue;
		[ProtoMember(72, IsRequired = true)]
		public double SEMaxValue = 4.0;

		/// <summary>
		/// Legend definitions, each identified by its Key calculation type. DefaultLegends finds
		/// entries by Key and appends missing ones, and FixOldValues rewrites stops inside them.
		/// Neither this list nor IgnoreFaces has a ProtoMember number.
		/// </summary>
		public List<LegendInfo> LegendInfo { get; set; }

		public List<FaceType> IgnoreFaces { get; set; }

		/// <summary>
		/// Both lists start empty, so DefaultLegends can search a freshly built section without
		/// hitting null.
		/// </summary>
		public FacadeSection ()
		{
			LegendInfo = new List<LegendInfo> ();
			IgnoreFaces = new List<FaceType> ();
		}

		/// <summary>
		/// Appends a default legend for each calculation type that is in the supported set and has
		/// no legend yet. Returns true if it added a legend or extra view stops. With the default
		/// ALL, the set comes from the shared Settings.Instance configuration; any other argument
		/// limits the work to that single type. Types that already have a legend keep their stops
		/// and range fields, so a second call right after a first adds nothing and returns false.
		/// </summary>
		public bool DefaultLegends (CalculationType calcType = CalculationType.ALL)
		{
			bool ret = false;

			HashSet<CalculationType> supportedCalcTypes;
			if (calcType == CalculationType.ALL) {
				supportedCalcTypes = Settings.Instance.ConfigSection.Calculation.SupportedLegendCalcTypes;
			} else {
				supportedCalcTypes = new HashSet<CalculationType> () { calcType };
			}

			// The index is kept in a variable because the ViewOutMapRatio else branch reuses it.
			int index;

			// Each block follows one pattern: the FindIndex test stops a type being added twice,
			// the range fields are reset, the stops are built, and ret records the change. A list
			// that already holds an entry for the type, even one with no stops, is left alone.
			if (LegendInfo.FindIndex (l => l.Key == CalculationType.DaylightFactorBW) == -1 && supportedCalcTypes.Contains (CalculationType.DaylightFactorBW)) {
				DDMinValue = 0.0;
				DDMaxValue = 0.0001;
				// Two stops, blue at DDMinValue and yellow at DDMaxValue. They read the fields
				// after the reset, so the legend and the fields agree.
				List<LegendColors> colors = new List<LegendColors> () { new LegendColors (Color.Blue.ToArgb (), DDMinValue), new LegendColors (Color.FromArgb (242, 232, 104).ToArgb (), DDMaxValue) };
				LegendInfo linfo = new LegendInfo (CalculationType.DaylightFactorBW, colors);
				LegendInfo.Add (linfo);
				ret = true;
			}

			if (LegendInfo.FindIndex (l => l.Key == CalculationType.ViewOfSkyBW) == -1 && supportedCalcTypes.Contains (CalculationType.ViewOfSkyBW)) {
				ROLMinValue = 0.0;
				ROLMaxValue = 0.002;
				List<LegendColors> colors = new List<LegendColors> () { new LegendColors (Color.Blue.ToArgb (), ROLMinValue), new LegendColors (Color.FromArgb (242, 232, 104).ToArgb (), ROLMaxValue) };
				LegendInfo linfo = new LegendInfo (CalculationType.ViewOfSkyBW, colors);
				LegendInfo.Add (linfo);
				ret = true;
			}

			if (LegendInfo.FindIndex (l => l.Key == CalculationType.VisibleSkyComponent) == -1 && supportedCalcTypes.Contains (CalculationType.VisibleSkyComponent)) {
				VscMinValue = 0;
				VscMaxValue = 0.27;
				// The four-argument constructor pairs an ExPr colour and value with a ratio colour
				// and value, the same order FixOldValues uses when it rebuilds stops. Here the
				// ExPr values run 0, 0.05, 0.15, 0.27 and the ratio values run 0, 0.004, 0.006,
				// 0.008.
				List<LegendColors> colors = new List<LegendColors> () { new LegendColors (Color.Red.ToArgb (), VscMinValue, Color.Red.ToArgb (), 0.0),
					new LegendColors (Color.Orange.ToArgb (), 0.05, Color.Orange.ToArgb (), 0.004), 
					new LegendColors (Color.Yellow.ToArgb (), 0.15, Color.Yellow.ToArgb (), 0.006),
					new LegendColors (Color.Green.ToArgb (), VscMaxValue, Color.Green.ToArgb (), 0.008) };
				LegendInfo linfo = new LegendInfo (CalculationType.VisibleSkyComponent, colors);
				LegendInfo.Add (linfo);
				ret = true;
			}

			if (LegendInfo.FindIndex (l => l.Key == CalculationType.AnnualWindowExposure) == -1 && supportedCalcTypes.Contains (CalculationType.AnnualWindowExposure)) {
				ApshAnnMinValue = 0;
				ApshAnnMaxValue = 0.25;
				// Five stops from 0 to 0.25. FixOldValues later multiplies any ExPr value above 1
				// in this legend by 0.01, which brings older values into this fractional range.
				List<LegendColors> colors = new List<LegendColors> () { new LegendColors (Color.Red.ToArgb (), ApshAnnMinValue, Color.Red.ToArgb (), 0.0),
					new LegendColors (Color.OrangeRed.ToArgb (), 0.1, Color.OrangeRed.ToArgb (), 0.002), 
					new LegendColors (Color.Orange.ToArgb (), 0.15, Color.Orange.ToArgb (), 0.004),
					new LegendColors (Color.Yellow.ToArgb (), 0.2, Color.Yellow.ToArgb (), 0.006),
					new LegendColors (Color.Green.ToArgb (), ApshAnnMaxValue, Color.Green.ToArgb (), 0.008) };
				LegendInfo linfo = new LegendInfo (CalculationType.AnnualWindowExposure, colors);
				LegendInfo.Add (linfo);
				ret = true;
			}

			if (LegendInfo.FindIndex (l => l.Key == CalculationType.WindowExposureApril21) == -1 && supportedCalcTypes.Contains (CalculationType.WindowExposureApril21)) {
				ApshWinMinValue = 0;
				ApshWinMaxValue = 0.05;
				// Blue shades from 0 to 0.05 in steps of 0.01. Like the annual legend,
				// FixOldValues rescales this one when its ExPr values exceed 1.
				List<LegendColors> colors = new List<LegendColors> () { new LegendColors (Color.DarkBlue.ToArgb (), ApshWinMinValue, Color.DarkBlue.ToArgb (), 0.0),
					new LegendColors (Color.Blue.ToArgb (), 0.01, Color.Blue.ToArgb (), 0.002), 
					new LegendColors (Color.Cyan.ToArgb (), 0.02, Color.Cyan.ToArgb (), 0.004),
					new LegendColors (Color.DeepSkyBlue.ToArgb (), 0.03, Color.DeepSkyBlue.ToArgb (), 0.006),
					new LegendColors (Color.LightSkyBlue.ToArgb (), ApshWinMaxValue, Color.LightSkyBlue.ToArgb (), 0.008) };
				LegendInfo linfo = new LegendInfo (CalculationType.WindowExposureApril21, colors);
				LegendInfo.Add (linfo);
				ret = true;
			}

			if (LegendInfo.FindIndex (l => l.Key == CalculationType.AnnualMaximumDA) == -1 && supportedCalcTypes.Contains (CalculationType.AnnualMaximumDA)) {
				AmnMinValue = 0.0;
				AmnMaxValue = 120;
				// Stops at 0, 30, 60, 90 and 120. The first and last come from the range fields
				// just reset.
				List<LegendColors> colors = new List<LegendColors> () { new LegendColors (Color.Purple.ToArgb (), AmnMinValue, Color.Purple.ToArgb (), 0.0),
					new LegendColors (Color.Blue.ToArgb (), 30, Color.Blue.ToArgb (), 0.002), 
					new LegendColors (Color.Cyan.ToArgb (), 60, Color.Cyan.ToArgb (), 0.004),
					new LegendColors (Color.Orange.ToArgb (), 90, Color.Orange.ToArgb (), 0.006),
					new LegendColors (Color.Yellow.ToArgb (), AmnMaxValue, Color.Yellow.ToArgb (), 0.008) };
				LegendInfo linfo = new LegendInfo (CalculationType.AnnualMaximumDA, colors);
				LegendInfo.Add (linfo);
				ret = true;
			}

			if (LegendInfo.FindIndex (l => l.Key == CalculationType.DirectionalShadowing) == -1 && supportedCalcTypes.Contains (CalculationType.DirectionalShadowing)) {
				// The range starts at 60, not 0. The ten stops step by 60 from 60 to 600 as
				// literals, so changing only the reset values would not move them.
				ShadowMinValue = 60.0;
				ShadowMaxValue = 600;
				List<LegendColors> colors = new List<LegendColors> () { new LegendColors (Color.Yellow.ToArgb (), 60), new LegendColors (Color.FromArgb (255, 191, 0).ToArgb (), 120), new LegendColors (Color.FromArgb (255, 127, 0).ToArgb (), 180), 
					new LegendColors (Color.Red.ToArgb (), 240), new LegendColors (Color.FromArgb (165, 0, 82).ToArgb (), 300), new LegendColors (Color.FromArgb (255, 0, 127).ToArgb (), 360), 
					new LegendColors (Color.FromArgb (0, 165, 165).ToArgb (), 420), new LegendColors (Color.FromArgb (0, 127, 255).ToArgb (), 480), new LegendColors (Color.FromArgb (0, 41, 165).ToArgb (), 540), 
					new LegendColors (Color.Blue.ToArgb (), 600)
				};
				LegendInfo linfo = new LegendInfo (CalculationType.DirectionalShadowing, colors);
				LegendInfo.Add (linfo);
				ret = true;
			}

			if (LegendInfo.FindIndex (l => l.Key == CalculationType.GlareCIE112004) == -1 && supportedCalcTypes.Contains (CalculationType.GlareCIE112004)) {
				GlareCIEMinValue = 0;
				GlareCIEMaxValue = 500.0;
				// Ten stops: 0 to 400 in steps of 50, then 500. They are literals and do not read
				// GlareCIEMinValue or GlareCIEMaxValue.
				List<LegendColors> colors = new List<LegendColors> () { new LegendColors (Color.Blue.ToArgb (), 0.0), new LegendColors (Color.FromArgb (0, 41, 165).ToArgb (), 50), new LegendColors (Color.FromArgb (0, 127, 255).ToArgb (), 100), 
					new LegendColors (Color.FromArgb (0, 165, 165).ToArgb (), 150), new LegendColors (Color.FromArgb (255, 0, 127).ToArgb (), 200), new LegendColors (Color.FromArgb (165, 0, 82).ToArgb (), 250), 
					new LegendColors (Color.Red.ToArgb (), 300), new LegendColors (Color.FromArgb (255, 127, 0).ToArgb (), 350), new LegendColors (Color.FromArgb (255, 191, 0).ToArgb (), 400), 
					new LegendColors (Color.Yellow.ToArgb (), 500)
				};
				LegendInfo linfo = new LegendInfo (CalculationType.GlareCIE112004, colors);
				LegendInfo.Add (linfo);
				ret = true;
			}

			if (LegendInfo.FindIndex (l => l.Key == CalculationType.DaylightFactor) == -1 && supportedCalcTypes.Contains (CalculationType.DaylightFactor)) {
				DFMinValue = 0.0;
				DFMaxValue = 0.05;
				// Black at 0 rises to near-white at 0.05, with an extra stop at 0.001 before the
				// steps of 0.01.
				List<LegendColors> colors = new List<LegendColors> () { new LegendColors (Color.Black.ToArgb (), 0.0), new LegendColors (Color.FromArgb (102, 102, 52).ToArgb (), 0.001), 
					new LegendColors (Color.FromArgb (152, 153, 51).ToArgb (), 0.01), new LegendColors (Color.FromArgb (197, 203, 55).ToArgb (), 0.02), 
					new LegendColors (Color.FromArgb (238, 240, 43).ToArgb (), 0.03), new LegendColors (Color.FromArgb (253, 254, 149).ToArgb (), 0.04), 
					new LegendColors (Color.FromArgb (255, 254, 223).ToArgb (), 0.05)
				};
				LegendInfo linfo = new LegendInfo (CalculationType.DaylightFactor, colors);
				LegendInfo.Add (linfo);
				ret = true;
			}

			if (LegendInfo.FindIndex (l => l.Key == CalculationType.SunlightExposure) == -1 && supportedCalcTypes.Contains (CalculationType.SunlightExposure)) {
				// Stops are grouped by the third constructor argument. Group 0 runs gray to green
				// at 2000, group 1 has gray plus seven cyan shades up to 750, and group 2 runs
				// gray to green at 0.5.
				List<LegendColors> colors = new List<LegendColors> ();
				colors.Add (new LegendColors (Color.Gray.ToArgb (), 0, 0));
				colors.Add (new LegendColors (Color.Green.ToArgb (), 2000, 0));
				//non-grads
				colors.Add (new LegendColors (Color.Gray.ToArgb (), 0, 1));
				colors.Add (new LegendColors (Color.FromArgb (0, 136, 136).ToArgb (), 50, 1));
				colors.Add (new LegendColors (Color.FromArgb (0, 183, 183).ToArgb (), 100, 1));
				colors.Add (new LegendColors (Color.FromArgb (0, 217, 217).ToArgb (), 150, 1));
				colors.Add (new LegendColors (Color.FromArgb (0, 253, 253).ToArgb (), 200, 1));
				colors.Add (new LegendColors (Color.FromArgb (66, 255, 255).ToArgb (), 300, 1));
				colors.Add (new LegendColors (Color.FromArgb (111, 255, 255).ToArgb (), 500, 1));
				colors.Add (new LegendColors (Color.FromArgb (196, 255, 255).ToArgb (), 750, 1));
				colors.Add (new LegendColors (Color.Gray.ToArgb (), 0, 2));
				colors.Add (new LegendColors (Color.Green.ToArgb (), 0.5, 2));
				LegendInfo linfo = new LegendInfo (CalculationType.SunlightExposure, colors);
				LegendInfo.Add (linfo);
				// The chained assignment sets both the graded and non-graded SDA modes to
				// CumulativeDaysNumber; the hour-percent range then returns to 0..0.5.
				NonGradSDAMode = SDAMode = (int)SunExposureMode.CumulativeDaysNumber;
				SDAMinValueHourPrcent = 0;
				SDAMaxValueHourPrcent = 0.5;
				ret = true;
			}

			if (LegendInfo.FindIndex (l => l.Key == CalculationType.SunExposure) == -1 && supportedCalcTypes.Contains (CalculationType.SunExposure)) {
				// Four groups, with third argument 2 to 5, each going gray at 0 then DarkCyan,
				// Cyan and Green. Group 2 steps by 100, groups 3 and 4 share 1000/1500/2000, and
				// group 5 uses 1, 2, 3. No range field is reset here.
				List<LegendColors> colors = new List<LegendColors> ();
				colors.Add (new LegendColors (Color.Gray.ToArgb (), 0, 2));
				colors.Add (new LegendColors (Color.DarkCyan.ToArgb (), 100, 2));
				colors.Add (new LegendColors (Color.Cyan.ToArgb (), 200, 2));
				colors.Add (new LegendColors (Color.Green.ToArgb (), 300, 2));

				colors.Add (new LegendColors (Color.Gray.ToArgb (), 0, 3));
				colors.Add (new LegendColors (Color.DarkCyan.ToArgb (), 1000, 3));
				colors.Add (new LegendColors (Color.Cyan.ToArgb (), 1500, 3));
				colors.Add (new LegendColors (Color.Green.ToArgb (), 2000, 3));

				colors.Add (new LegendColors (Color.Gray.ToArgb (), 0, 4));
				colors.Add (new LegendColors (Color.DarkCyan.ToArgb (), 1000, 4));
				colors.Add (new LegendColors (Color.Cyan.ToArgb (), 1500, 4));
				colors.Add (new LegendColors (Color.Green.ToArgb (), 2000, 4));

				colors.Add (new LegendColors (Color.Gray.ToArgb (), 0, 5));
				colors.Add (new LegendColors (Color.DarkCyan.ToArgb (), 1, 5));
				colors.Add (new LegendColors (Color.Cyan.ToArgb (), 2, 5));
				colors.Add (new LegendColors (Color.Green.ToArgb (), 3, 5));

				LegendInfo linfo = new LegendInfo (CalculationType.SunExposure, colors);
				LegendInfo.Add (linfo);
				ret = true;
			}

			if (LegendInfo.FindIndex (l => l.Key == CalculationType.ElectricLighting) == -1 && supportedCalcTypes.Contains (CalculationType.ElectricLighting)) {
				// Only a gray-to-yellow pair at 0 and 250; no range field is reset.
				List<LegendColors> colors = new List<LegendColors> ();
				colors.Add (new LegendColors (Color.Gray.ToArgb (), 0, 0));
				colors.Add (new LegendColors (Color.Yellow.ToArgb (), 250, 0));
				LegendInfo linfo = new LegendInfo (CalculationType.ElectricLighting, colors);
				LegendInfo.Add (linfo);
				ret = true;
			}

			if (LegendInfo.FindIndex (l => l.Key == CalculationType.UsefulDaylightIlluminance) == -1 && supportedCalcTypes.Contains (CalculationType.UsefulDaylightIlluminance)) {
				// Both UDI modes are set before the stops are built. Groups 0, 1 and 2 each get
				// their own identical six stops from 0 to 0.8.
				NonGradUDIMode = UDIMode = (int)UDIMeasureType.UdiAutonomy500_2000;
				UDIMinValue = 0.0;
				UDIMaxValue = 0.8;
				List<LegendColors> colors = new List<LegendColors> ();
				colors.Add (new LegendColors (Color.Violet.ToArgb (), 0, 0));
				colors.Add (new LegendColors (Color.Indigo.ToArgb (), 0.2, 0));
				colors.Add (new LegendColors (Color.Green.ToArgb (), 0.4, 0));
				colors.Add (new LegendColors (Color.Yellow.ToArgb (), 0.6, 0));
				colors.Add (new LegendColors (Color.Orange.ToArgb (), 0.7, 0));
				colors.Add (new LegendColors (Color.Red.ToArgb (), 0.8, 0));

				colors.Add (new LegendColors (Color.Violet.ToArgb (), 0, 1));
				colors.Add (new LegendColors (Color.Indigo.ToArgb (), 0.2, 1));
				colors.Add (new LegendColors (Color.Green.ToArgb (), 0.4, 1));
				colors.Add (new LegendColors (Color.Yellow.ToArgb (), 0.6, 1));
				colors.Add (new LegendColors (Color.Orange.ToArgb (), 0.7, 1));
				colors.Add (new LegendColors (Color.Red.ToArgb (), 0.8, 1));

				colors.Add (new LegendColors (Color.Violet.ToArgb (), 0, 2));
				colors.Add (new LegendColors (Color.Indigo.ToArgb (), 0.2, 2));
				colors.Add (new LegendColors (Color.Green.ToArgb (), 0.4, 2));
				colors.Add (new LegendColors (Color.Yellow.ToArgb (), 0.6, 2));
				colors.Add (new LegendColors (Color.Orange.ToArgb (), 0.7, 2));
				colors.Add (new LegendColors (Color.Red.ToArgb (), 0.8, 2));
				LegendInfo linfo = new LegendInfo (CalculationType.UsefulDaylightIlluminance, colors);
				LegendInfo.Add (linfo);
				ret = true;
			}

			if (LegendInfo.FindIndex (l => l.Key == CalculationType.SolarGlareAnalysis) == -1 && supportedCalcTypes.Contains (CalculationType.SolarGlareAnalysis)) {
				SGAMinValue = 0;
				SGAMaxValue = 0.05;
				// These stops use -1 as the third argument, unlike the groups numbered from 0
				// elsewhere. They run 0, 0.05, 0.1, 0.15.
				List<LegendColors> colors = new List<LegendColors> () { new LegendColors (Color.White.ToArgb (), 0, -1), new LegendColors (Color.Yellow.ToArgb (), 0.05, -1), 
					new LegendColors (Color.Orange.ToArgb (), 0.1, -1), new LegendColors (Color.Red.ToArgb (), 0.15, -1) };
				LegendInfo linfo = new LegendInfo (CalculationType.SolarGlareAnalysis, colors);
				LegendInfo.Add (linfo);
				ret = true;
			}

			// The else branch below runs both when this legend already exists and when
			// ViewOutMapRatio is not in the supported set, so the index is checked again there.
			index = LegendInfo.FindIndex (l => l.Key == CalculationType.ViewOutMapRatio);
			if (index == -1 && supportedCalcTypes.Contains (CalculationType.ViewOutMapRatio)) {
				ViewDistanceMinValue = 6.0;
				ViewDistanceMaxValue = 50;
				ViewSightAngleMinValue = 14.0;
				ViewSightAngleMaxValue = 54;
				// Four groups of four stops, grouped by third argument. Group 0 at 0/6/20/50 spans
				// the view-distance range 6..50, group 1 at 0/14/28/54 the sight-angle range
				// 14..54, and groups 2 and 3 sit at 0..3.
				List<LegendColors> colors = new List<LegendColors> () { new LegendColors (Color.Red.ToArgb (), 0, 0), new LegendColors (Color.Green.ToArgb (), 6, 0), 
					new LegendColors (Color.LightSkyBlue.ToArgb (), 20, 0), new LegendColors (Color.Yellow.ToArgb (), 50, 0),
					new LegendColors (Color.Red.ToArgb (), 0, 1), new LegendColors (Color.Green.ToArgb (), 14, 1), 
					new LegendColors (Color.LightSkyBlue.ToArgb (), 28, 1), new LegendColors (Color.Yellow.ToArgb (), 54, 1),
					new LegendColors (Color.Red.ToArgb (), 0, 2), new LegendColors (Color.Green.ToArgb (), 1, 2), 
					new LegendColors (Color.LightSkyBlue.ToArgb (), 2, 2), new LegendColors (Color.Yellow.ToArgb (), 3, 2),
					new LegendColors (Color.Red.ToArgb (), 0, 3), new LegendColors (Color.Green.ToArgb (), 1, 3), 
					new LegendColors (Color.LightSkyBlue.ToArgb (), 2, 3), new LegendColors (Color.Yellow.ToArgb (), 3, 3)
				};
				LegendInfo linfo = new LegendInfo (CalculationType.ViewOutMapRatio, colors);
				LegendInfo.Add (linfo);
				// A new view legend starts with CrispView for the graded mode and
				// RunningViewDistance for the non-graded one.
				ViewMode = (int)ViewModeType.CrispView;
				NonGradViewMode = (int)ViewModeType.RunningViewDistance;
				ret = true;
			} else {
				if (index != -1) {
					//for backwards compatibility, create exp preset colors
					LegendInfo legend = LegendInfo [index];
					// If no stop has Mode 3, the four stops that a new legend gets with third
					// argument 3 are appended and ret is set. A legend with any Mode 3 stop is
					// left unchanged.
					if (legend.Values.Where (lc => lc.Mode == 3).Count () < 1) {
						legend.Values.Add (new LegendColors (Color.Red.ToArgb (), 0, 3));
						legend.Values.Add (new LegendColors (Color.Green.ToArgb (), 1, 3));
						legend.Values.Add (new LegendColors (Color.LightSkyBlue.ToArgb (), 2, 3));
						legend.Values.Add (new LegendColors (Color.Yellow.ToArgb (), 3, 3));
						ret = true;
					}
				}
				// This clamp runs whenever no new view legend was created, including when the type
				// is unsupported, and it does not set ret. For example, a loaded ViewMode above
				// CrispView becomes CrispView, yet the method can still return false.
				if (ViewMode > (int)ViewModeType.CrispView) {
					ViewMode = (int)ViewModeType.CrispView;
				}
			}

			// Gray at 0 to green at 1000; no range field is reset.
			if (LegendInfo.FindIndex (l => l.Key == CalculationType.SolarRadiation) == -1 && supportedCalcTypes.Contains (CalculationType.SolarRadiation)) {
				List<LegendColors> colors = new List<LegendColors> ();
				colors.Add (new LegendColors (Color.Gray.ToArgb (), 0, 0));
				colors.Add (new LegendColors (Color.Green.ToArgb (), 1000, 0));
				LegendInfo linfo = new LegendInfo (CalculationType.SolarRadiation, colors);
				LegendInfo.Add (linfo);
				ret = true;
			}

			// Red, orange, yellow and green at 0, 1.5, 3 and 4, with no range field reset.
			if (LegendInfo.FindIndex (l => l.Key == CalculationType.SolarEnergy) == -1 && supportedCalcTypes.Contains (CalculationType.SolarEnergy)) {
				List<LegendColors> colors = new List<LegendColors> ();
				colors.Add (new LegendColors (Color.Red.ToArgb (), 0, 0));
				colors.Add (new LegendColors (Color.Orange.ToArgb (), 1.5, 0));
				colors.Add (new LegendColors (Color.Yellow.ToArgb (), 3, 0));
				colors.Add (new LegendColors (Color.Green.ToArgb (), 4, 0));
				LegendInfo linfo = new LegendInfo (CalculationType.SolarEnergy, colors);
				LegendInfo.Add (linfo);
				ret = true;
			}
			// False only when every block was skipped and no view stops were appended.
			return ret;
		}

		/// <summary>
		/// Multiplies window-exposure range fields and legend ExPr values that exceed 1 by 0.01, so
		/// 25 becomes 0.25, and overwrites the SDA and ASE ranges. Values of 1 or less are
		/// untouched, so a field already at 0.25 stays as it is on a later call.
		/// </summary>
		public void FixOldValues ()
		{
			if (ApshAnnMinValue > 1) {
				ApshAnnMinValue *= 0.01;
			}
			if (ApshAnnMaxValue > 1) {
				ApshAnnMaxValue *= 0.01;
			}
			if (ApshWinMinValue > 1) {
				ApshWinMinValue *= 0.01;
			}
			if (ApshWinMaxValue > 1) {
				ApshWinMaxValue *= 0.01;
			}
			// These four resets happen on every call, before the null check, and discard whatever
			// SDA and ASE ranges were loaded.
			SDAMinValue = 0;
			SDAMaxValue = 2000;
			ASEMinValue = 0;
			ASEMaxValue = 250;
			// LegendInfo has a public setter, so it can be null here even though the constructor
			// creates it. The range changes above still take effect in that case.
			if (LegendInfo == null) {
				return;
			}
			foreach (var linfo in LegendInfo) {
				// Only the two window-exposure legends are scanned; every other legend keeps its
				// stop values.
				if (linfo.Key == CalculationType.AnnualWindowExposure || linfo.Key == CalculationType.WindowExposureApril21) {
					for (int i = 0; i < linfo.Values.Count; i++) {
						LegendColors c = linfo.Values [i];
						// Each qualifying stop is replaced at the same index by a new LegendColors
						// with the scaled ExPr value, so 15 becomes 0.15, while ExPrColor,
						// RatioColor and RatioValue are passed through unchanged. The list length
						// never changes, so indexing inside the loop stays valid.
						if (c.ExPrValue > 1) {
							double val = c.ExPrValue * 0.01;
							linfo.Values [i] = new LegendColors (c.ExPrColor, val, c.RatioColor, c.RatioValue);
						}
					}
				}
			}
		}
	}
}
