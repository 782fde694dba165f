/*
 * Holds the state of one conversion entry for a bound view: a status image, tooltip, group,
 * convert and auto flags, file name and conversion date. Every property setter stores its value
 * and then raises PropertyChanged with the property's name. Setters do not compare old and new
 * values, so a view refreshes on every assignment, even when the value is unchanged. Six backing
 * fields carry ProtoBuf member numbers 1 to 6, so deserialization fills them directly and raises
 * no notifications.
 */
using BridaNex;
using System;
using System.ComponentModel;
using System.Drawing;

namespace DrasaVan.DataAccessLayer.Framework
{
    [ProtoBuf.ProtoContract]
    public class ConvertDetails : INotifyPropertyChanged
    {
        [ProtoBuf.ProtoMember(1)]
        private Image image;
        /// <summary>
        /// Has no ProtoMember attribute, so the tooltip text is not part of the serialized state.
        /// </summary>
        private string toolTipText;
        [ProtoBuf.ProtoMember(2)]
        private Helper.GROUPS group;
        [ProtoBuf.ProtoMember(3)]
        private bool convert;
        [ProtoBuf.ProtoMember(4)]
        private bool autoconvert;
        [ProtoBuf.ProtoMember(5)]
        private string filename;
        [ProtoBuf.ProtoMember(6)]
        private string conversionDate;
        /// <summary>
        /// A plain public field: it is not serialized and raises no PropertyChanged when assigned.
        /// </summary>
        public bool SaveToFile;
        public Image Status
        {
            get { return image; }
            set
            {
                image = value;
                NotifyPropertyChanged("Status");
            }
        }

        public string ToolTipText
        {
            get
            {
                return toolTipText;
            }
            set
            {
                toolTipText = value;
                NotifyPropertyChanged("ToolTipText");
            }
        }

        public Helper.GROUPS Group
        {
            get { return group; }
            set
            {
                group = value; NotifyPropertyChanged("Group");
            }
        }

        public bool Convert
        {
            get { return convert; }
            set { convert = value; NotifyPropertyChanged("Convert"); }
        }

        public bool Auto
        {
            get { return autoconvert; }
            set { autoconvert = value; NotifyPropertyChanged("Auto"); }
        }

        public string Filename
        {
            get { return filename; }
            set { filename = value; NotifyPropertyChanged("Filename"); }
        }

        public string ConversionDate
        {
            get { return conversionDate; }
            set { conversionDate = value; NotifyPropertyChanged("ConversionDate"); }
        }

        public ConvertDetails()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String name)
        {
            // The null-conditional invoke skips raising the event when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
