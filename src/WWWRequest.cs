using UnityEngine;

/// <summary>
/// Collects form fields and sends them as one POST request.
/// </summary>
public class WWWRequest
{
    private WWWForm form = new WWWForm();

    public void AddField(string name, string value)
    {
        form.AddField(name, value);
    }

    public void AddField(string name, int value)
    {
        form.AddField(name, value);
    }

    public WWW CreatePostRequest(string url)
    {
        return new WWW(url, form);
    }
}
