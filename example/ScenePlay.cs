// The play scenes (one a theme, all alike) and the UNet board: the 24 points of the 3 x 8 ring
// board with their places and line partners.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The line partners of a point: an even column is a corner whose lines are the two sides
    /// (col+1, col+2 and col-1, col-2 on its ring); an odd column is a side's middle, whose lines
    /// are its side (col-1, col+1) and the other two rings at that column.
    /// </summary>
    public static (int row, int col)[] Partners(int row, int col)
    {
        int C(int c) => (c + 8) % 8;
        return col % 2 == 0
            ? new[] { (row, C(col + 1)), (row, C(col + 2)), (row, C(col - 1)), (row, C(col - 2)) }
            : new[] { (row, C(col - 1)), (row, C(col + 1)), ((row + 1) % 3, col), ((row + 2) % 3, col) };
    }

    private static void Play()
    {
        Add<Camera>("Main Camera");
        Add<PlayMusic>("Music");
        Add<BackgroundScript>("Background");
        DGameManager game = Add<DGameManager>("GameManager");
        game.tag = "DGameManger";
        MultiplayerController multiplayer = game.gameObject.AddComponent<MultiplayerController>();
        multiplayer.enabled = false;
        Text opponent = Add<Text>("opponentName", game.gameObject);
        opponent.gameObject.AddComponent<ArabicScript>();
        multiplayer.opponentName = opponent;
        game.player1 = Add<DPlayer>("Player1", game.gameObject);
        game.player2 = Add<DPlayer>("Player2", game.gameObject);
        game.player2.isComputerPlayer = true;
        game.ad = Obj("ad", game.gameObject);
        game.ad.AddComponent<NativeAdTest>();
        // The panels the game shows on an event are hidden at load; the result, back and waiting panels hold their caption.
        foreach (string panel in new[] { "yourTurn", "removeStoneObject", "waitingPlayer", "WinnerUI", "LosserUI", "DrawUI", "recoverConnectionPanel",
            "MultiplayerWinnerUI", "MultiplayerLosserUI", "MultiplayerDrawUI", "BackUI", "DeclineUI", "noPlayerCanvas" })
            Set(game, panel, Obj(panel, game.gameObject, false));
        Caption(game.WinnerUI, "You win!", "لقد فزت!"); Caption(game.MultiplayerWinnerUI, "You win!", "لقد فزت!");
        Caption(game.LosserUI, "You lose", "لقد خسرت"); Caption(game.MultiplayerLosserUI, "You lose", "لقد خسرت");
        Caption(game.DrawUI, "Draw", "تعادل"); Caption(game.MultiplayerDrawUI, "Draw", "تعادل");
        Caption(game.BackUI, "Leave the game? You lose a life", "مغادرة اللعبة؟ ستخسر حياة");
        Caption(game.waitingPlayer, "Waiting for the other player", "في انتظار اللاعب الآخر");
        Add<SuperPowers>("SuperPowers", game.gameObject);

        game.ChatUI = Obj("ChatUI", game.gameObject);
        Add<showSmile>("Emoji", game.ChatUI);
        ChatBoxFunctions chat = game.ChatUI.AddComponent<ChatBoxFunctions>();
        Set(chat, "m_faces", Sprites("face", 6));
        GameObject message = Engine.NewPrefab("Message");
        message.AddComponent<MessageFunctions>();
        Set(chat, "newMessagePrefab", message);
        Set(chat, "messageParentPanel", Obj("Messages", game.ChatUI).transform);
        // Each bubble holds its text or face; the unread counter's panel holds its number.
        foreach (string side in new[] { "R", "L" })
        {
            GameObject box = Obj("MessagBox" + side, game.ChatUI);
            Set(chat, "MessagBox" + side, box);
            Set(chat, "text" + side, Add<Text>("text" + side, box));
            box = Obj("EmjoiBox" + side, game.ChatUI);
            Set(chat, "EmjoiBox" + side, box);
            Set(chat, "Emjoi" + side, Add<Image>("Emjoi" + side, box));
        }
        chat.counterPanel = Obj("counterPanel", game.ChatUI, false);
        chat.counterTxt = Add<Text>("counterTxt", chat.counterPanel);

        Board<DPlace, DPoint>(game.gameObject, new[] { game.boardRow1, game.boardRow2, game.boardRow3 },
            (place, r, c) => { place.row = r; place.col = c; },
            (point, p) => { point.p1 = p[0]; point.p2 = p[1]; point.p3 = p[2]; point.p4 = p[3]; });
    }

    private static void UNetBoard()
    {
        Add<Camera>("Main Camera");
        MGameManager game = Add<MGameManager>("GameManager");
        game.tag = "DGameManger";
        foreach (string tag in new[] { "Player1Line", "Player1Stones", "Player2Line", "Player2Stones" }) Add<Text>(tag, game.gameObject).tag = tag;
        MPoint[][] rows = { game.boardRow1, game.boardRow2, game.boardRow3 };
        Board<MPlace, MPoint>(game.gameObject, rows,
            (place, r, c) => { place.row = r; place.col = c; },
            (point, p) => { point.p1 = p[0]; point.p2 = p[1]; point.p3 = p[2]; point.p4 = p[3]; });
        // The host spawns the board's points as its own objects.
        foreach (MPoint point in rows.SelectMany(row => row)) point.isLocalPlayer = true;
        // The host spawns its own player object and the other player's.
        Add<MPlayer>("LocalPlayer").isLocalPlayer = true;
        Add<MPlayer>("RemotePlayer");
    }

    /// <summary>The 24 points under "Board": a place (row, col) and a point on each, with the places of its line partners.</summary>
    private static void Board<TPlace, TPoint>(GameObject parent, TPoint[][] rows, Action<TPlace, int, int> setPlace, Action<TPoint, TPlace[]> setPartners)
        where TPlace : Component where TPoint : Component
    {
        GameObject board = Obj("Board", parent);
        TPlace[,] places = new TPlace[3, 8];
        for (int r = 0; r < 3; r++)
            for (int c = 0; c < 8; c++)
            {
                places[r, c] = Add<TPlace>("Point " + r + " " + c, board);
                setPlace(places[r, c], r, c);
                rows[r][c] = places[r, c].gameObject.AddComponent<TPoint>();
            }
        for (int r = 0; r < 3; r++)
            for (int c = 0; c < 8; c++)
                setPartners(rows[r][c], Partners(r, c).Select(p => places[p.row, p.col]).ToArray());
    }

    private static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
    }
}
