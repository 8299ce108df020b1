// The host's part: the hill scene's cards, as the scene file would hold them: AddCard and
// GetCard beside CardMaster; the reservation panel (24 HourButtons with their Flower marks and
// NotYetReserveSigh); the new-card panel (ShowNewCard, its star prefab and sounds); the card strip
// (ShowCard with its neighbours, NumberImage/Number, signs, CardRotate, NoCardSign, ObserveCard);
// the plant book (UnlockTreeButton and DifferentTextWhenHaveTree for every tree).
// Paths: Canvas/ReserveButton, Canvas/Reserve/Hour0..Hour23, Canvas/Reserve/Close, Canvas/NewCards/Frame/Card,
// Canvas/CardsButton, Canvas/Cards/Card (the strip's card: its click opens QA), Canvas/Cards/Close,
// Canvas/Cards/ObserveButton, Canvas/Cards/Observe, Canvas/PlantBookButton, Canvas/PlantBook/<tree>, Canvas/PlantBook/<tree>Tip.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class HillScene
    {
        static partial void BuildCards()
        {
            var master = Kit.Find("CardMaster");
            master.AddComponent<AddCard>();
            master.AddComponent<GetCard>();

            // Reserving hours: each hour button's click sends ChooseMe (private) to its HourButton.
            var reserve = Kit.UI("Reserve", Canvas, 1000, 1400, typeof(Image));
            Kit.Text("NotYetReserveSigh", reserve.transform, "今天还没有预约").gameObject.AddComponent<NotYetReserveSigh>();
            for (int h = 0; h < 24; h++)
            {
                var hour = Kit.Button("Hour" + h, reserve.transform, null, h + ":00").gameObject;
                hour.AddComponent<HourButton>().myHour = h;
                hour.GetComponent<Button>().onClick.AddListener(() => hour.SendMessage("ChooseMe"));
                Kit.Inactive(Kit.UI("Flower", hour.transform, 30, 30, typeof(Image)));
            }
            Kit.Button("Close", reserve.transform, () => reserve.SetActive(false), "关闭");
            Kit.Button("ReserveButton", Canvas, () => reserve.SetActive(true), "预约");
            reserve.SetActive(false);

            // New cards: the panel starts closed; CardMaster opens it on new cards, which wakes ShowNewCard to listen.
            var panel = Kit.UI("NewCards", Canvas, 1080, 1920, typeof(Image));
            var frame = Kit.UI("Frame", panel.transform, 600, 900, typeof(Image));
            var star = Kit.UI("Star", null, 50, 50);
            Kit.UI("Sparkle", star.transform, 50, 50, typeof(Image), typeof(FlyingStars));
            Engine.MakePrefab(star);
            var show = Kit.UI("Card", frame.transform, 500, 800, typeof(Image), typeof(Button)).AddComponent<ShowNewCard>();
            show.newCardPanel = panel;
            show.beChoosedCard = frame;
            show.star = star;
            show.newCardsAudio = new AudioClip("newCards", 2f);
            show.frog = new AudioClip("frog", 0.5f);
            show.amount = Kit.Text("Amount", panel.transform);
            master.GetComponent<CardMaster>().showCardPanel = panel;
            panel.SetActive(false);

            // The card strip, opened from the hill; swipes over it roll the cards.
            var cards = Kit.UI("Cards", Canvas, 1080, 1200, typeof(Image));
            var card = Kit.UI("Card", cards.transform, 400, 600, typeof(Image), typeof(Button), typeof(CardRotate));
            Kit.Text("Number", Kit.UI("NumberImage", card.transform, 60, 60, typeof(Image)).transform, "", 60, 60);
            var strip = card.AddComponent<ShowCard>();
            strip.cardLeft = new Image[3];
            strip.cardRight = new Image[3];
            for (int i = 0; i < 3; i++)
            {
                strip.cardLeft[i] = Kit.UI("Left" + (i + 1), cards.transform, 200, 300, typeof(Image), typeof(CardRotate)).GetComponent<Image>();
                strip.cardRight[i] = Kit.UI("Right" + (i + 1), cards.transform, 200, 300, typeof(Image), typeof(CardRotate)).GetComponent<Image>();
            }
            strip.leftSign = Kit.UI("LeftSign", cards.transform, 60, 60, typeof(Image));
            strip.rightSign = Kit.UI("RightSign", cards.transform, 60, 60, typeof(Image));
            Kit.Inactive(strip.leftSign, strip.rightSign);
            Kit.UI("NoCardSign", cards.transform, 400, 200, typeof(Image), typeof(NoCardSign));
            var observe = Kit.UI("Observe", cards.transform, 1000, 1500, typeof(Image));
            observe.AddComponent<ObserveCard>().beCopiedImage = card.GetComponent<Image>();
            Kit.Button("Close", observe.transform, () => observe.SetActive(false), "关闭");
            observe.SetActive(false);
            Kit.Button("ObserveButton", cards.transform, () => observe.SetActive(true), "放大");
            Kit.Button("Close", cards.transform, () => cards.SetActive(false), "关闭");
            Kit.Button("CardsButton", Canvas, () => cards.SetActive(true), "卡组");
            cards.SetActive(false);

            // The plant book: a button and a page text for every tree, shown by what is unlocked. The buttons
            // check on Start only: checking on every enable would hide a locked one before its Start listens.
            var book = Kit.UI("PlantBook", Canvas, 1000, 1600, typeof(Image));
            foreach (Tree tree in Enum.GetValues(typeof(Tree)))
            {
                if (tree == Tree.none) continue;
                var unlock = Kit.Button(tree.ToString(), book.transform, null, tree.ToString()).gameObject.AddComponent<UnlockTreeButton>();
                unlock.spiecies = tree;
                var tip = Kit.Text(tree + "Tip", book.transform).gameObject.AddComponent<DifferentTextWhenHaveTree>();
                tip.spiecies = tree;
                tip.everyEnableCheck = true;
            }
            Kit.Button("Close", book.transform, () => book.SetActive(false), "关闭");
            Kit.Button("PlantBookButton", Canvas, () => book.SetActive(true), "图鉴");
            book.SetActive(false);
        }
    }
}
