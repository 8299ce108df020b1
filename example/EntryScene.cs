// The host's part: the entry scene, as its scene file would hold it: EntreScene with its children
// black, noInternet (with its LoadOffLineScene and Quit buttons), guide (with a choice wired to
// PlayerFinishGuid, faded off with black as befade) and GetDataFromServer, pointed at the server
// given on the command line.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class EntryScene
    {
        public const string Name = "Entre";

        public static void Build()
        {
            var root = Kit.UI("EntreScene", null, 1080, 1920);
            var entre = root.AddComponent<EntreScene>();
            entre.hillSceneName = HillScene.Name;

            var black = Kit.UI("black", root.transform, 1080, 1920, typeof(Image));
            black.GetComponent<Image>().color = new Color(0, 0, 0, 1);
            black.AddComponent<ImageAutoFade>();
            black.SetActive(false);

            var noInternet = Kit.UI("noInternet", root.transform, 800, 600, typeof(Image));
            Kit.Text("Tip", noInternet.transform, "无网络");
            Kit.Button("LoadOffLine", noInternet.transform, entre.LoadOffLineScene, "离线进入");
            Kit.Button("Quit", noInternet.transform, entre.Quit, "退出");
            noInternet.SetActive(false);

            var guide = Kit.UI("guide", root.transform, 1080, 1920, typeof(Image), typeof(ImageAutoFade));
            Kit.Button("Choice", guide.transform, entre.PlayerFinishGuid, "选择");
            Kit.Button("Quit", guide.transform, entre.Quit, "退出");
            guide.SetActive(false);
            entre.guide = guide;
            entre.befade = new[] { guide };

            var server = Kit.Obj("GetDataFromServer", root.transform).AddComponent<GetDataFromServer>();
            server.serverUrl = Program.ServerUrl;
        }
    }
}
