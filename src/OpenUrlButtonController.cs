/*
 * Opens a localised link when its button is clicked; an address with "@" becomes a mailto link
 * with an escaped subject and body.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpenUrlButtonController : MonoBehaviour
{
  public string urlLocaEntry;

  public string Subject;

  [TextArea]
  public string Body;

	void Start()
  {
    GetComponent<Button>().onClick.AddListener(OpenURL);

    // The field holds a localisation key until Start replaces it with the localised address.
    this.urlLocaEntry = GameMaster.Instance.LocaManager.GetLocalisedString(this.urlLocaEntry);

    if (!string.IsNullOrEmpty(this.Subject))
    {
      this.Subject = GameMaster.Instance.LocaManager.GetLocalisedString(this.Subject);
    }

    if (!string.IsNullOrEmpty(this.Body))
    {
      Body = GameMaster.Instance.LocaManager.GetLocalisedString(this.Body);
      // Adds the device model and operating system to the mail body.
      Body += string.Format("\n\n\n\n________\n\nModel: " + SystemInfo.deviceModel + "\n\nOS: " + SystemInfo.operatingSystem + "\n\n________");
    }
  }

  private void OpenURL()
  {
    if (!string.IsNullOrEmpty(this.urlLocaEntry))
    {
      string url = this.urlLocaEntry;
      if (this.urlLocaEntry.Contains("@"))
      {
        // this is an e-mail address
        string actualSubject = Subject.Contains("{0}") ? MyEscapeURL(string.Format(Subject, UserConfig.UUID)) : MyEscapeURL(Subject);

        Debug.Log(string.Format("send email to: {0}\nSubject:\n{1}\nBody:\n**********\n{2}", urlLocaEntry, actualSubject, Body));

        string urlEscapedBody = MyEscapeURL(Body);
        url = string.Format("mailto:{0}?subject={1}&body={2}", urlLocaEntry, actualSubject, urlEscapedBody);
      }
      else
      {
        Debug.Log(string.Format("url was not an email: " + urlLocaEntry));
      }

      // open
      Application.OpenURL(url);
    }
  }

  /// <summary>
  /// Spaces encoded as "+" are changed to "%20"; e.g. "a b" becomes "a%20b".
  /// </summary>
  public static string MyEscapeURL(string url)
  {
    return WWW.EscapeURL(url).Replace("+", "%20");
  }
}
