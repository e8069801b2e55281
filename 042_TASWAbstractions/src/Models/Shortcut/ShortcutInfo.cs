namespace TA.SW.Abstractions.Models.Shortcut
{
    public class ShortcutInfo
    {
        public string TargetUrl { get; set; }
        public int? IconVersion { get; set; }
    }

    public class NewShortcutInfo
    {
        public string TargetUrl { get; set; }
        public int IconVersion { get; set; }
        public string Name { get; set; }
        public string OldName { get; set; }
        public string IconPath { get; set; }
    }
}
