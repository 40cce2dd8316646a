// Namespaces that App, MainWindow and the view models use without a using of their own.
global using System.Diagnostics;
global using System.Globalization;
global using System.IO;
global using System.Windows;
global using System.Windows.Controls;
global using System.Windows.Controls.Primitives;
global using System.Windows.Media;
global using Prism.Commands;
global using Prism.Mvvm;
