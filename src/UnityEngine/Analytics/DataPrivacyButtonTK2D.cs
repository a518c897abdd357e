/*
 * Button that asks DataPrivacy for a privacy URL when pressed. It disarms itself while the request
 * is pending and re-arms on either result. On success it opens the URL and sets a flag. When the
 * app next regains focus, the flag is cleared and the opt-out status is fetched again.
 */
using RenvaTra.MultiTouch;
using UnityEngine;

namespace UnityEngine.Analytics
{
    public class DataPrivacyButtonTK2D : DefaultButton
    {
        private bool urlOpened;

        private DataPrivacyButtonTK2D()
        {
            onPressed = x =>
                {
                    OpenDataPrivacyUrl();
                };
        }

        private void OnFailure(string reason)
        {
            onPressed = x =>
                {
                    OpenDataPrivacyUrl();
                };
            Debug.LogWarning(string.Format("Failed to get data privacy url: {0}", reason));
        }

        private void OpenUrl(string url)
        {
            Debug.Log(string.Format("Received data privacy URL: {0}", url));
            onPressed = x =>
                {
                    OpenDataPrivacyUrl();
                };
            urlOpened = true;
            Application.OpenURL(url);
        }

        private void OpenDataPrivacyUrl()
        {
            // The empty handler makes presses do nothing until OpenUrl or OnFailure restores the
            // handler.
            onPressed = x =>
                {
                };
            DataPrivacy.FetchPrivacyUrl(OpenUrl, OnFailure);
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            // Only the first focus regain after opening the URL triggers the refetch.
            if (hasFocus && urlOpened)
            {
                urlOpened = false;
                DataPrivacy.FetchOptOutStatus(null);
            }
        }
    }
}
