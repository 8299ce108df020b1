// The host's part: the hill scene's letters, announcements, visitor and ads: SoundMaster's sources,
// DemandLetter, NewLettre's letter button and typewriter panel, the letter book (BookCsv paging a
// Text of a set size, turned by swipes), ShowAnnounce's button, the visitor MRFsay (sprite and box,
// dialog panel, talk/ad/leave choice, card/light gift choice, not-yet-come tip, its Unity ad) and a
// Google rewarded ad (AdsBasic) behind a button.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class HillScene
    {
        static partial void BuildLetters()
        {
            var paper = Sounds(Kit.Find("SoundMaster").GetComponent<SoundMaster>());
            Letters(Kit.Find("NewLettre").GetComponent<NewLettre>(), paper);
            Announce(Kit.Find("Canvas/ShowAnnounce"));
            Visitor(paper);
            var google = Kit.Obj("AdsBasic", null, typeof(AdsBasic)).GetComponent<AdsBasic>();
            Kit.Button("AdsButton", Canvas, google.UserChoseToWatchAd, "看广告");
        }

        /// <summary>SoundMaster's sources; returns the clip the typewriters play on each page.</summary>
        public static AudioClip Sounds(SoundMaster sound)
        {
            sound.audios = new AudioSource[4];
            for (int i = 0; i < sound.audios.Length; i++)
                sound.audios[i] = Kit.Obj("Source" + i, sound.transform, typeof(AudioSource)).GetComponent<AudioSource>();
            return new AudioClip("paper", 0.3f);
        }

        /// <summary>DemandLetter, the button that opens a new letter, its typewriter panel and the book.</summary>
        public static void Letters(NewLettre lettre, AudioClip paper)
        {
            Kit.Obj("DemandLetter", null, typeof(DemandLetter));
            var button = Kit.Button("LetterButton", Canvas, null, "新信件");
            button.onClick.AddListener(() => button.gameObject.SetActive(false));
            button.gameObject.SetActive(false);
            lettre.letterButton = button;
            lettre.typewriter = Writer<LettreWriter>(Panel("Letter", 1400), paper);
            var book = Kit.UI("LetterBook", Canvas, 900, 1400, typeof(Image));
            Kit.Text("Page", book.transform, "", 600, 360).gameObject.AddComponent<BookCsv>();
            Kit.Button("Close", book.transform, () => book.SetActive(false), "合上");
            book.SetActive(false);
            Kit.Button("BookButton", Canvas, () => book.SetActive(true), "信箱");
        }

        /// <summary>ShowAnnounce's page button (shown by the script a second after each page) and its fade.</summary>
        public static void Announce(GameObject announce)
        {
            announce.AddComponent<ImageAutoFade>().wait_beforeFadeOff = false;
            var next = Kit.Button("Button", announce.transform, null, "好的");
            next.gameObject.SetActive(false);
            announce.GetComponent<ShowAnnounce>().button = next;
        }

        /// <summary>The visitor: a 3D box in front of the ground (so taps reach it first), its dialog, choices and ad.</summary>
        public static MRFsay Visitor(AudioClip paper)
        {
            var mrf = Kit.Sprite("MRFsay", World, new Vector3(1.5f, -3, -1), true, 1.5f, 2.5f, typeof(MRFsay), typeof(MRF_AdsLoad), typeof(MRF_colliderOff));
            var say = mrf.GetComponent<MRFsay>();
            var writer = Writer<MuRongFuDialogWriter>(Panel("MRFDialog", 300), paper);
            writer.mrfsay = say;
            say.typewriter = writer;
            var choice = Kit.UI("ChoiceAd", Canvas, 900, 200);
            Kit.Button("Welcome", choice.transform, say.Welcome, "聊聊天");
            var watch = Kit.Button("WatchAds", choice.transform, say.WatchAds, "看广告");
            Kit.Button("GoAway", choice.transform, say.GoAway, "走开");
            writer.choiceAdPanel = choice;
            var gift = Kit.UI("ChoiceGift", Canvas, 900, 200);
            say.chooceCardButton = Kit.Button("Card", gift.transform, say.Gift_Card, "卡片").gameObject;
            Kit.Button("Light", gift.transform, say.Gift_Light, "光");
            foreach (var b in gift.GetComponentsInChildren<Button>(true)) b.onClick.AddListener(say.ChooseOneGift);
            say.choiceGift = gift;
            foreach (var panel in new[] { choice, gift })
            {
                foreach (var b in panel.GetComponentsInChildren<Button>(true)) b.onClick.AddListener(() => panel.SetActive(false));
                panel.SetActive(false);
            }
            say.mrfNotYetComeTip = Kit.Text("MrfNotYetCome", Canvas, "他还在路上，等一会儿再来").gameObject;
            say.mrfNotYetComeTip.AddComponent<InvokeDisable>().seconds = 2;
            say.mrfNotYetComeTip.SetActive(false);
            var ads = mrf.GetComponent<MRF_AdsLoad>();
            ads.mrfsay = say;
            ads.myShowAdsButton = watch;
            say.mRF_AdsLoad = ads;
            return say;
        }

        /// <summary>A panel under the canvas that fades off at once when its text is done.</summary>
        static GameObject Panel(string name, float height)
        {
            var panel = Kit.UI(name, Canvas, 900, height, typeof(Image));
            panel.AddComponent<ImageAutoFade>().wait_beforeFadeOff = false;
            return panel;
        }

        /// <summary>A typewriter on a Text in the panel, with a finish sign and a page sound.</summary>
        static T Writer<T>(GameObject panel, AudioClip sound) where T : TypewriterEffect
        {
            var w = Kit.Text("Text", panel.transform, "", 800, panel.GetComponent<RectTransform>().sizeDelta.y - 100, 40).gameObject.AddComponent<T>();
            w.finishSign = Kit.UI("Finish", panel.transform, 40, 40, typeof(Image));
            w.nextPage = sound;
            return w;
        }
    }
}
