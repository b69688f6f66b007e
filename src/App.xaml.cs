using System.Windows;

namespace TrueBitRateGui;

public partial class App : Application {

}
