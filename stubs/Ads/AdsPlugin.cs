// Plain stand-in for the ad network's plugin: it "shows" one test ad when asked and closes it a moment later, and a test banner.
using System;
using UnityEngine;

public enum AdType { Banner, Interstitial, RewardedVideo }

public class AdsPlugin
{
    // How long a full-screen test ad stays up.
    const float AdSeconds = 2;
    float m_CloseAt = -1;
    AdType m_Showing;

    /// <summary>An ad appeared; one is about to close; one has closed.</summary>
    public event Action<AdType> OnAdShow, OnAdWillClose, OnAdClose;

    public bool IsScreenAdShowing { get; private set; }
    public bool IsBannerShowing { get; private set; }

    public AdsPlugin()
    {
        Engine.s_FrameHooks.Add(Update);
        Engine.s_ResetHooks.Add(() => IsScreenAdShowing = IsBannerShowing = false);
    }

    /// <summary>False when a full-screen ad is already up, so no new one can show.</summary>
    public bool ShowAd(AdType type)
    {
        if (type == AdType.Banner)
        {
            if (!IsBannerShowing)
            {
                IsBannerShowing = true;
                OnAdShow?.Invoke(type);
            }
            return true;
        }
        if (IsScreenAdShowing) return false;
        IsScreenAdShowing = true;
        m_Showing = type;
        m_CloseAt = Time.time + AdSeconds;
        OnAdShow?.Invoke(type);
        return true;
    }

    public void HideBanner()
    {
        if (!IsBannerShowing) return;
        IsBannerShowing = false;
        OnAdClose?.Invoke(AdType.Banner);
    }

    /// <summary>In screen pixels: the full width, 100 high.</summary>
    public Vector2 GetBannerSize() => new Vector2(Screen.width, 100);

    void Update()
    {
        if (!IsScreenAdShowing || Time.time < m_CloseAt) return;
        IsScreenAdShowing = false;
        OnAdWillClose?.Invoke(m_Showing);
        OnAdClose?.Invoke(m_Showing);
    }
}
