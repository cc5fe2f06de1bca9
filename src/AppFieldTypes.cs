// Types of App's fields that nothing else uses (App.cs).
namespace QuariRex
{
    /// <summary>
    /// Empty classes: each only gives one of App's fields a type, and holds no state or behaviour.
    /// </summary>
    public class QuariRexData { }

    public class Data { }

    public class No_AS_Control { }

    public class CompetitionSettingControl { }

    public class Control10kRaceSettingControl { }

    public class ControlRecordControl { }

    public class ControlTeamcompetitionSettingControl { }

    public class FinishPhotoRoom { }
}
