/*
 * Holds one sensor record for display and editing in the mobile app, plus a small parameter type
 * used in its Parameters array. The flat string properties are plain auto-properties that raise no
 * change notification. The preview image, IsAlterColor, CompatibleModules and IsSelected go
 * through SetProperty, so bound views refresh when they change. OriginalEntity keeps the source
 * Sensor entity next to the displayed values. SensorDataSourceScheduler fills SecondaryUnit and
 * CompatibleModules from separate web calls after loading.
 */
using Senticode.Base.Interfaces;
using Senticode.Xamarin.Tools.MVVM.Abstractions;
using Simplex.Common.Entities;
using Simplex.Common.Interfaces.Models.Sensor;
using Simplex.Common.Interfaces.Models.Sensor.SensorEntity;
using Simplex.Common.Interfaces.Models.Sensor.SensorUIObject;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Simplex.Mobile.Models
{
    public class SensorObject : ModelBase, ISensorModel
    {
        private ImageSource _sensorPreviewPictureByte;
        private bool _isAlterColor;
        private bool _isSelected;

        /// <summary>
        /// Holds a ready ImageSource for binding, unlike SensorPreviewPicture, which is a string.
        /// </summary>
        public ImageSource SensorPreviewPictureByte
        {
            get { return _sensorPreviewPictureByte; }
            set
            {
                SetProperty(ref _sensorPreviewPictureByte, value);
                OnPropertyChanged(nameof(SensorPreviewPictureByte));
            }
        }

        public Guid Id { get; set; }

        public string SensorType { get; set; }

        /// <summary>
        /// Starts as an empty list, so tags can be added without a null check.
        /// </summary>
        public List<string> Tags { get; set; } = new List<string>();

        public string SignalType { get; set; }

        public string SignalName { get; set; }

        public string SignalUnit { get; set; }

        public string SecondaryUnit { get; set; }

        public bool IsObsolete { get; set; }

        public string SamplingRate { get; set; }

        public string SampleTime { get; set; }

        public string FilterType { get; set; }

        public string FilterFRQUpper { get; set; }

        public string FilterFRQLower { get; set; }

        public string TestObjectCommentI { get; set; }

        public string TestObjectCommentII { get; set; }

        public string TestObjectCommentIII { get; set; }

        public string FilterCharacteristic { get; set; }

        public string FilterOrder { get; set; }

        public string SensorSupplier { get; set; }

        public string SensorName { get; set; }

        public string SensorOrderNo { get; set; }

        public string SensorSerialNo { get; set; }

        public string SensorLastCalibration { get; set; }

        public string SensorCalInterval { get; set; }

        public string SensorRangeUpperUnit { get; set; }

        public string SensorRangeLowerUnit { get; set; }

        public string SensorPreviewPicture { get; set; }

        /// <summary>
        /// The Sensor entity this object was built from. The scheduler matches sensor types against
        /// OriginalEntity.SensorType rather than SensorType, and finds no match when this is null.
        /// </summary>
        public Sensor OriginalEntity { get; set; }

        public string TagTEDS { get; set; }
        public string ZalveroId { get; set; }
        public bool IsAlterColor { get => _isAlterColor; set => SetProperty(ref _isAlterColor, value); }
        private IEnumerable<string> _compatibleModules = new List<string>();
        /// <summary>
        /// Defaults to an empty sequence. The scheduler replaces it with the module names sorted in
        /// ascending order.
        /// </summary>
        public IEnumerable<string> CompatibleModules { get => _compatibleModules; set => SetProperty(ref _compatibleModules, value); }
        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }
        public ISensorParameter[] Parameters { get; set; }
    }

    class SensorParameter : ModelBase, ISensorParameter
    {
        public string Signal { get; set; }
        public string SensingElement { get; set; }
        public string SignalNameI18N { get; set; }
    }
}
