/*
 * Exposes the colour, image and text settings of a ColorModel as bindable properties. Most
 * settings come in pairs, a hex string and a colour name for the same target, each pair member
 * with its own getter and setter. Every setter writes to _color and then calls Changed with its
 * own name via nameof, with no parsing, checking or comparison of old and new values.
 */
using ZENVELOR.WPFControls.Model.ApplicationSettings;


namespace ZENVELOR.WPFControls.ViewModel.ApplicationSettings
{
	public class ColourViewModel : ViewModelBase
	{
		/// <summary>
		/// Backing model for all properties; while it is unset, every accessor throws a
		/// NullReferenceException.
		/// </summary>
		ColorModel _color;

		#region members


		/// <summary>
		/// Setting the hex does not update the matching colour name, nor the reverse, and only this
		/// property's name is notified, so a caller changing one colour keeps both members of the
		/// pair in step itself.
		/// </summary>
		public string ROLExistingHex
		{
			get
			{
				return _color.ROLExistingHex;
			}

			set
			{
				_color.ROLExistingHex = value;
				Changed(nameof(ROLExistingHex));
			}
		}

		public string ROLExistingColourName
		{
			get
			{
				return _color.ROLExistingColourName;
			}

			set
			{
				_color.ROLExistingColourName = value;
				Changed(nameof(ROLExistingColourName));
			}
		}

		public string ROLProposedHex
		{
			get
			{
				return _color.ROLProposedHex;
			}

			set
			{
				_color.ROLProposedHex = value;
				Changed(nameof(ROLProposedHex));
			}
		}

		public string ROLProposedColourName
		{
			get
			{
				return _color.ROLProposedColourName;
			}

			set
			{
				_color.ROLProposedColourName = value;
				Changed(nameof(ROLProposedColourName));
			}
		}

		public string ROLHatchedHex
		{
			get
			{
				return _color.ROLHatchedHex;
			}

			set
			{
				_color.ROLHatchedHex = value;
				Changed(nameof(ROLHatchedHex));
			}
		}

		public string ROLHatchedColourName
		{
			get
			{
				return _color.ROLHatchedColourName;
			}

			set
			{
				_color.ROLHatchedColourName = value;
				Changed(nameof(ROLHatchedColourName));
			}
		}

		/// <summary>
		/// The label colours cover window, room and amenity targets, each as a hex and name pair
		/// wired to its own model fields.
		/// </summary>
		public string LabelWindowHex
		{
			get
			{
				return _color.LabelWindowHex;
			}

			set
			{
				_color.LabelWindowHex = value;
				Changed(nameof(LabelWindowHex));
			}
		}

		public string LabelWindowColourName
		{
			get
			{
				return _color.LabelWindowColourName;
			}

			set
			{
				_color.LabelWindowColourName = value;
				Changed(nameof(LabelWindowColourName));
			}
		}

		public string LabelRoomHex
		{
			get
			{
				return _color.LabelRoomHex;
			}

			set
			{
				_color.LabelRoomHex = value;
				Changed(nameof(LabelRoomHex));
			}
		}

		public string LabelRoomColourName
		{
			get
			{
				return _color.LabelRoomColourName;
			}

			set
			{
				_color.LabelRoomColourName = value;
				Changed(nameof(LabelRoomColourName));
			}
		}

		public string LabelAmenityHex
		{
			get
			{
				return _color.LabelAmenityHex;
			}

			set
			{
				_color.LabelAmenityHex = value;
				Changed(nameof(LabelAmenityHex));
			}
		}

		public string LabelAmenityColourName
		{
			get
			{
				return _color.LabelAmenityColourName;
			}

			set
			{
				_color.LabelAmenityColourName = value;
				Changed(nameof(LabelAmenityColourName));
			}
		}

		/// <summary>
		/// The DD group repeats the ROL layout: existing, proposed and hatched, each a hex and name
		/// pair.
		/// </summary>
		public string DDExistingHex
		{
			get
			{
				return _color.DDExistingHex;
			}

			set
			{
				_color.DDExistingHex = value;
				Changed(nameof(DDExistingHex));
			}
		}

		public string DDExistingColourName
		{
			get
			{
				return _color.DDExistingColourName;
			}

			set
			{
				_color.DDExistingColourName = value;
				Changed(nameof(DDExistingColourName));
			}
		}

		public string DDProposedHex
		{
			get
			{
				return _color.DDProposedHex;
			}

			set
			{
				_color.DDProposedHex = value;
				Changed(nameof(DDProposedHex));
			}
		}

		public string DDProposedColourName
		{
			get
			{
				return _color.DDProposedColourName;
			}

			set
			{
				_color.DDProposedColourName = value;
				Changed(nameof(DDProposedColourName));
			}
		}

		public string DDHatchedHex
		{
			get
			{
				return _color.DDHatchedHex;
			}

			set
			{
				_color.DDHatchedHex = value;
				Changed(nameof(DDHatchedHex));
			}
		}

		public string DDHatchedColourName
		{
			get
			{
				return _color.DDHatchedColourName;
			}

			set
			{
				_color.DDHatchedColourName = value;
				Changed(nameof(DDHatchedColourName));
			}
		}

		/// <summary>
		/// RC has a single hex and name pair rather than the three states of the ROL and DD groups.
		/// </summary>
		public string RCHex
		{
			get
			{
				return _color.RCHex;
			}

			set
			{
				_color.RCHex = value;
				Changed(nameof(RCHex));
			}
		}

		public string RCColourName
		{
			get
			{
				return _color.RCColourName;
			}

			set
			{
				_color.RCColourName = value;
				Changed(nameof(RCColourName));
			}
		}

		/// <summary>
		/// A string, so any text such as "300" is stored without conversion to a number.
		/// </summary>
		public string ImageResolution
		{
			get
			{
				return _color.ImageResolution;
			}
			set
			{
				_color.ImageResolution = value;
				Changed(nameof(ImageResolution));
			}
		}

		/// <summary>
		/// An int stored unclamped, so 150 or -1 reaches the model unchanged.
		/// </summary>
		public int ImageTransparency
		{
			get
			{
				return _color.ImageTransparency;
			}
			set
			{
				_color.ImageTransparency = value;
				Changed(nameof(ImageTransparency));
			}
		}

		public string TextColour
		{
			get
			{
				return _color.TextColour;
			}
			set
			{
				_color.TextColour = value;
				Changed(nameof(TextColour));
			}
		}

		/// <summary>
		/// Font is a plain string on the model, passed through the same way as the colour values.
		/// </summary>
		public string Font
		{
			get
			{
				return _color.Font;
			}
			set
			{
				_color.Font = value;
				Changed(nameof(Font));
			}
		}

		#endregion members
	}
}
