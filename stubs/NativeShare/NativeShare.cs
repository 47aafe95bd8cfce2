// Stand-in for the NativeShare plugin (the platform's share sheet): Share prints what would be
// shared, as there is no share sheet here.
using UnityEngine;

public class NativeShare
{
    private string text = "";
    private string title = "";

    public NativeShare SetText(string text)
    {
        this.text = text ?? "";
        return this;
    }

    public NativeShare SetTitle(string title)
    {
        this.title = title ?? "";
        return this;
    }

    public void Share()
    {
        Debug.Log("Share: title \"" + title + "\", text \"" + text + "\"");
    }
}
