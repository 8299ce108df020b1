// The host's part: the hill scene, built in code as its scene file would hold it. Each part of the
// game adds its objects in its own file (Hill*.cs); Wire* steps then join references across parts.
// Owners: HillCards.cs CardMaster; HillQuiz.cs ObjectsMaster, SeedMaster, TreeMaster; HillLetters.cs
// SoundMaster, NewLettre, ShowAnnounce; HillSky.cs TimeOnHill, WeatherMaster.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class HillScene
    {
        public const string Name = "Hill";
        public static Transform Canvas, World;

        public static void Build()
        {
            SortingLayer.Define("Back", "Tree1", "Tree2", "Tree3", "Front");
            var cam = Kit.Obj("Main Camera", null, typeof(Camera));
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0, 0, -10);
            Canvas = Kit.UI("Canvas", null, 1080, 1920, typeof(Canvas)).transform;
            World = Kit.Obj("World").transform;
            // The singletons that several parts use; each part's owner sets their fields and children.
            foreach (var t in new[] { typeof(SoundMaster), typeof(CardMaster), typeof(ObjectsMaster), typeof(SeedMaster), typeof(TreeMaster), typeof(TimeOnHill), typeof(WeatherMaster), typeof(NewLettre) })
                Kit.Obj(t.Name, null, t);
            var announce = Kit.UI("ShowAnnounce", Canvas, 800, 400, typeof(Image));
            Kit.Text("Text", announce.transform);
            announce.AddComponent<ShowAnnounce>();
            BuildCards(); BuildQuiz(); BuildLetters(); BuildSky();
            WireCards(); WireQuiz(); WireLetters(); WireSky();
        }

        static partial void BuildCards();
        static partial void WireCards();
        static partial void BuildQuiz();
        static partial void WireQuiz();
        static partial void BuildLetters();
        static partial void WireLetters();
        static partial void BuildSky();
        static partial void WireSky();
    }
}
