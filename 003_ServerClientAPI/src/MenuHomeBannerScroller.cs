/*
 * Extends the auto-centering scroller so that, after each closest-child check, banners near the
 * panel's horizontal center are enlarged by up to 1.3 times.
 */
using UnityEngine;

public class MenuHomeBannerScroller : UIAutoScrollOnChild {
    protected override void CheckClosest() {
        base.CheckClosest();

        var corners = m_ScrollView.panel.worldCorners;
        var W = (corners[2] + corners[0]) * 0.5f;

        m_CenteredObject.localScale = calculateScale(m_CenteredObject.position.x, W.x);
        m_NextCenterObject.localScale = calculateScale(m_NextCenterObject.position.x, W.x);

        if (currentIndex > 0) {
            Transform tr = transform.GetChild(currentIndex - 1);
            tr.localScale = calculateScale(tr.position.x, W.x);
        }
    }

    private Vector3 calculateScale(float a, float b) {
        // An offset of 0.1 world units gives scale 1.2; offsets of 0.3 or more stay at 1.
        return Vector3.one * Mathf.Max(1.3f - Mathf.Abs(a - b), 1f);
    }
}
