/*
 * Backs the RPM lamp page: a row of lamps, each with a color and a value, plus a preset color
 * list. Lamps are rebuilt to match DeviceManager2.Instance.RpmSettings and filled from RpmSettings
 * and RpmLightings. WritePercentsCommand and WriteLightsCommand copy lamp values and colors back
 * by index and ask the device manager to send them. Selecting a lamp loads its color into HSV, and
 * editing HSV recolors that lamp.
 */
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Mvvm;
using RacingControl.Desktop.Device;
using RacingControl.Desktop.Models;
using RacingControl.Desktop.Properties;
using RacingControl.Desktop.Utils;
using SimRaceTool.SDK.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace RacingControl.Desktop.ViewModels
{
    class WheelRpmViewModel : BindableBase
    {
        public class RpmLamp : BindableBase
        {
            /// <summary>
            /// Stays black with value 0 until UpdateData copies device data in.
            /// </summary>
            private Color _Color = Colors.Black;
            private int _Value;


            public Color Color
            {
                get => _Color;
                set => SetProperty(ref _Color, value);
            }

            public int Value
            {
                get => _Value;
                set => SetProperty(ref _Value, value);
            }
        }


        private HSVColor _HSV = new();

        public HSVColor HSV
        {
            get => _HSV;
            set
            {
                SetProperty(ref _HSV, value);
                if (CurrentLamp != null)
                {
                    CurrentLamp.Color = ColorUtils.HSVToRGB(value.H, value.S, value.V);
                }
            }
        }

        public DelegateCommand<ListBoxItem> PresetsCommand { get; set; }

        public DelegateCommand<ListBoxItem> InsertCommand { get; set; }

        public DelegateCommand<ListBoxItem> RemoveCommand { get; set; }


        private int _Selected = -1;

        public int Selected
        {
            get => _Selected;
            set => SetProperty(ref _Selected, value, () =>
            {
                // Lamps has no placeholder entries, so Selected is the lamp index itself.
                CurrentLamp = value >= 0 && value < Lamps.Count ? Lamps[value] : null;
                if (CurrentLamp != null)
                {
                    HSV = new(ColorUtils.RGBToHSV(CurrentLamp.Color));
                }
                RaisePropertyChanged(nameof(CurrentLamp));
            });
        }

        public RpmLamp CurrentLamp { get; set; }


        public DelegateCommand WritePercentsCommand { get; set; }

        public DelegateCommand WriteLightsCommand { get; set; }

        public DelegateCommand LoadedCommand { get; set; }


        public ObservableCollection<string> Presets { get; set; } = [];

        public ObservableCollection<RpmLamp> Lamps { get; } = [];


        public int LampCount
        {
            // Without a working device the page shows ten lamps; otherwise it shows one per
            // RpmSettings entry.
            get => DeviceManager2.Instance.IsWorkingDeviceConnected ? DeviceManager2.Instance.RpmSettings.Count : 10;
        }


        public WheelRpmViewModel()
        {
            PresetsCommand = new DelegateCommand<ListBoxItem>((o) =>
            {
                ItemsControl? control = ItemsControl.ItemsControlFromItemContainer(o);
                if (control != null)
                {
                    int index = control.ItemContainerGenerator.IndexFromContainer(o);
                    var color = (Color)ColorConverter.ConvertFromString(Presets[index]);
                    HSV = new(ColorUtils.RGBToHSV(color));

                    // WriteLightsCommand is assigned further down this constructor. Applying a
                    // preset sends every lamp's color, not just the selected one.
                    WriteLightsCommand?.Execute();
                }
            });

            InsertCommand = new DelegateCommand<ListBoxItem>((o) =>
            {
                ItemsControl? control = ItemsControl.ItemsControlFromItemContainer(o);
                if (control != null)
                {
                    int index = control.ItemContainerGenerator.IndexFromContainer(o);
                    if (CurrentLamp != null)
                    {
                        Presets.Insert(index, CurrentLamp.Color.ToString());
                        // Same ten-entry cap as the button page: an insert that makes eleven
                        // entries drops the one at index 10.
                        if (Presets.Count == 11)
                        {
                            Presets.RemoveAt(10);
                        }

                        SavePresets();
                    }
                }
            });

            RemoveCommand = new DelegateCommand<ListBoxItem>((o) =>
            {
                ItemsControl? control = ItemsControl.ItemsControlFromItemContainer(o);
                if (control != null)
                {
                    int index = control.ItemContainerGenerator.IndexFromContainer(o);
                    Presets.RemoveAt(index);

                    if (Presets.Count < 10 && !Presets.Contains(""))
                    {
                        Presets.Add("");
                    }

                    SavePresets();
                }
            });


            WritePercentsCommand = new DelegateCommand(() =>
            {
                var data = DeviceManager2.Instance.RpmSettings;
                // Copies by index up to the shorter of Lamps and PercentList, then sends the whole
                // settings object.
                for (int i = 0; i < Lamps.Count; ++i)
                {
                    if (i < data.PercentList.Count)
                    {
                        data.PercentList[i] = Lamps[i].Value;
                    }
                }

                DeviceManager2.Instance.WriteRpmSettings();
            });


            WriteLightsCommand = new DelegateCommand(() =>
            {
                var data = DeviceManager2.Instance.RpmLightings;
                for (int i = 0; i < Lamps.Count; ++i)
                {
                    var color = Lamps[i].Color;
                    if (i < data.Colors.Count)
                    {
                        data.Colors[i] = System.Drawing.Color.FromArgb(color.R, color.G, color.B);
                    }
                }

                DeviceManager2.Instance.WriteRpmLightings();
            });


            LoadedCommand = new DelegateCommand(LoadPresets);

            DeviceManager2.Instance.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == nameof(DeviceManager2.RpmSettings))
                {
                    // Order matters here. UpdateLamps replaces every lamp with a new black one, so
                    // UpdateData must run after it to restore values and colors.
                    UpdateLamps();

                    RaisePropertyChanged(nameof(LampCount));
                    UpdateData();
                }
            };


            // Same order at construction: build lamps for the current count, then fill them.
            UpdateLamps();
            UpdateData();
        }

        private void UpdateData()
        {
            var lights = DeviceManager2.Instance.RpmLightings;
            var opts = DeviceManager2.Instance.RpmSettings;
            for (int i = 0; i < Lamps.Count; ++i)
            {
                var lamp = Lamps[i];

                // Values and colors are checked separately, so a lamp beyond the lighting count
                // takes its value but stays black.
                if (i < opts.Count)
                {
                    lamp.Value = opts.PercentList[i];
                }

                if (i < lights.Count)
                {
                    var color = lights.Colors[i];
                    lamp.Color = Color.FromRgb(color.R, color.G, color.B);
                }
            }
        }

        private void UpdateLamps()
        {
            Lamps.Clear();

            // LampCount is read again on each pass. With the fallback of ten, ten lamps are added.
            for (int i = 0; i < LampCount; ++i)
            {
                Lamps.Add(new());
            }
        }

        public void LoadPresets()
        {
            Presets.Clear();

            // Reads the same PresetColors setting that WheelButtonsViewModel writes, so presets
            // saved on either page appear on the other after LoadPresets.
            var list = JsonConvert.DeserializeObject<List<string>>(RacingControl.Desktop.Properties.Settings.Default.PresetColors);
            if (list != null)
            {
                Presets.AddRange(list);
            }
        }

        private void SavePresets()
        {
            RacingControl.Desktop.Properties.Settings.Default.PresetColors = JsonConvert.SerializeObject(Presets);
            RacingControl.Desktop.Properties.Settings.Default.Save();
        }

    }
}
