/*
 * Backs the wheel buttons page: one color per wheel button, a preset color list kept in settings,
 * and live clutch paddle readings. Button colors are read from
 * DeviceManager2.Instance.ButtonLightings at construction and on each change. WriteLightings
 * copies every button color back into that object and asks the device manager to send it.
 * Selecting a button loads its color into HSV, and editing HSV recolors the selected button.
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
using System.Windows.Input;
using System.Windows.Media;

namespace RacingControl.Desktop.ViewModels
{
    class WheelButtonsViewModel : BindableBase
    {
        public class ButtonItem : BindableBase
        {
            /// <summary>
            /// Stays light gray until UpdateData copies a device color in.
            /// </summary>
            private Color _Color = Colors.LightGray;


            public int Id { get; set; }

            public string Text { get; set; } = string.Empty;

            public Color Color
            {
                get => _Color;
                set => SetProperty(ref _Color, value);
            }
        }

        public ObservableCollection<string> Presets { get; set; } = [];

        /// <summary>
        /// Indexes 0 to 4 are null placeholders so that list positions line up with the button
        /// view; loops over Buttons must skip nulls. Each button's Id is its lighting slot, 0 to 12
        /// in list order.
        /// </summary>
        public ButtonItem[] Buttons { get; set; } = [
            null,
            null,
            null,
            null,
            null,

            new ButtonItem() { Id = 0,  Text = "MODE" },
            new ButtonItem() { Id = 1,  Text = "Y" },
            new ButtonItem() { Id = 2,  Text = "X" },
            new ButtonItem() { Id = 3,  Text = "B" },
            new ButtonItem() { Id = 4,  Text = "A" },
            new ButtonItem() { Id = 5,  Text = "RSB" },
            new ButtonItem() { Id = 6,  Text = "LSB" },
            new ButtonItem() { Id = 7,  Text = "RT" },
            new ButtonItem() { Id = 8,  Text = "RB" },
            new ButtonItem() { Id = 9,  Text = "LT" },
            new ButtonItem() { Id = 10, Text = "LB" },
            new ButtonItem() { Id = 11, Text = "SHARE" },
            new ButtonItem() { Id = 12, Text = "VIEW" },
        ];

        private int _Selected = -1;

        public int Selected
        {
            get => _Selected;
            // Selected indexes Buttons itself, so indexes 0 to 4 and out-of-range values give a
            // null CurrentItem and leave HSV unchanged.
            set => SetProperty(ref _Selected, value, () =>
            {
                CurrentItem = value >= 0 && value < Buttons.Length ? Buttons[value] : null;

                if (CurrentItem != null)
                {
                    HSV = new(ColorUtils.RGBToHSV(CurrentItem.Color));
                }
                // CurrentItem has no notifying setter, so its change is raised here.
                RaisePropertyChanged(nameof(CurrentItem));
            });
        }

        public ButtonItem CurrentItem { get; set; }


        private HSVColor _HSV = new();

        public HSVColor HSV
        {
            get => _HSV;
            set
            {
                // The selected button is recolored on every set, even when SetProperty finds the
                // value unchanged.
                SetProperty(ref _HSV, value);
                if (CurrentItem != null)
                {
                    CurrentItem.Color = ColorUtils.HSVToRGB(value.H, value.S, value.V);
                }
            }
        }



        private int _LP;
        private int _RP;
        public int LP
        {
            get => _LP;
            set => SetProperty(ref _LP, value);
        }

        public int RP
        {
            get => _RP;
            set => SetProperty(ref _RP, value);
        }


        public ICommand PresetsCommand { get; set; }

        public ICommand InsertCommand { get; set; }

        public ICommand RemoveCommand { get; set; }


        public ICommand WriteLightsCommand { get; set; }

        public ICommand WritePaddlesCommand { get; set; }

        public ICommand LoadedCommand { get; set; }

        public WheelButtonsViewModel()
        {
            PresetsCommand = new DelegateCommand<ListBoxItem>(o =>
            {
                // The clicked ListBoxItem's position in its parent list is the preset index. A
                // container that is not inside an items control does nothing.
                ItemsControl? control = ItemsControl.ItemsControlFromItemContainer(o);
                if (control != null)
                {
                    int index = control.ItemContainerGenerator.IndexFromContainer(o);
                    // Preset strings are parsed with the WPF color converter. InsertCommand
                    // produces them with Color.ToString.
                    var color = (Color)ColorConverter.ConvertFromString(Presets[index]);
                    HSV = new(ColorUtils.RGBToHSV(color));

                    // Applying a preset writes every button's color to the device, not just the
                    // selected one.
                    WriteLightings();
                }
            });

            InsertCommand = new DelegateCommand<ListBoxItem>((o) =>
            {
                ItemsControl? control = ItemsControl.ItemsControlFromItemContainer(o);
                if (control != null)
                {
                    int index = control.ItemContainerGenerator.IndexFromContainer(o);
                    if (CurrentItem != null)
                    {
                        Presets.Insert(index, CurrentItem.Color.ToString());
                        // Caps the list at ten. With ten presets, inserting at index 3 makes
                        // eleven, and the entry pushed to index 10 is dropped.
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

                    // Appends an empty entry when fewer than ten remain and none is present yet,
                    // so at most one is added per removal.
                    if (Presets.Count < 10 && !Presets.Contains(""))
                    {
                        Presets.Add("");
                    }

                    SavePresets();
                }
            });


            WriteLightsCommand = new DelegateCommand(WriteLightings);

            WritePaddlesCommand = new DelegateCommand(WriteClutchPaddles);


            LoadedCommand = new DelegateCommand(LoadPresets);

            DeviceManager2.Instance.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == nameof(DeviceManager2.InputData))
                {
                    // Only the low 16 bits are kept, so 0x12345 reads as 0x2345 (9029).
                    LP = DeviceManager2.Instance.InputData.LP & 0xFFFF;
                    RP = DeviceManager2.Instance.InputData.RP & 0xFFFF;
                }

                if (e.PropertyName == nameof(DeviceManager2.ButtonLightings))
                {
                    UpdateData();
                }
            };

            // Pulls the current device state once, because the handler above fires only on later
            // changes.
            UpdateData();

            LP = DeviceManager2.Instance.InputData.LP & 0xFFFF;
            RP = DeviceManager2.Instance.InputData.RP & 0xFFFF;
        }

        private void UpdateData()
        {
            var data = DeviceManager2.Instance.ButtonLightings;
            for (int i = 0; i < Buttons.Length; ++i)
            {
                var item = Buttons[i];
                // Ids at or beyond the device's count are skipped, so those buttons keep their
                // previous color.
                if (item != null && item.Id < data.Count)
                {
                    var color = DeviceManager2.Instance.ButtonLightings.Colors[item.Id];
                    item.Color = Color.FromRgb(color.R, color.G, color.B);
                }
            }
        }

        public void LoadPresets()
        {
            // Clears the list first, so a null deserialization result leaves it empty.
            Presets.Clear();

            var list = JsonConvert.DeserializeObject<List<string>>(Settings.Default.PresetColors);
            if (list != null)
            {
                Presets.AddRange(list);
            }
        }

        private void SavePresets()
        {
            // Saves the whole collection, empty entries included, as one JSON array.
            Settings.Default.PresetColors = JsonConvert.SerializeObject(Presets);
            Settings.Default.Save();
        }

        public void WriteClutchPaddles()
        {
            DeviceManager2.Instance.WritePedalsCurve();
        }

        public void WriteLightings()
        {
            var data = DeviceManager2.Instance.ButtonLightings;
            for (int i = 0; i < Buttons.Length; ++i)
            {
                var item = Buttons[i];
                if (item != null)
                {
                    var color = item.Color;
                    if (item.Id < data.Colors.Count)
                    {
                        // Copies only R, G and B. The three-argument FromArgb sets alpha to 255.
                        data.Colors[item.Id] = System.Drawing.Color.FromArgb(color.R, color.G, color.B);
                    }
                }
            }

            // Sends once, after the whole list is filled, so one write carries every button color.
            DeviceManager2.Instance.WriteButtonLightings();
        }

        /// <summary>
        /// Pairs with CompleteCalibration, which ends the calibration started here.
        /// </summary>
        public void CalibratePaddles()
        {
            DeviceManager2.Instance.EnterPaddlesCalibration();
        }

        public void CompleteCalibration()
        {
            DeviceManager2.Instance.ExitPaddlesCalibration();
        }

    }
}
