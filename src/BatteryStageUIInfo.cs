/*
 * Pairs one battery stage with its button in the customization list. AddToUI must run before any
 * other button method, because they all use Button directly; only RefreshName checks it for null.
 * A click reports this object to BatteryCustomizationUI.BatteryButtonPressed, which decides the
 * selection.
 */
using System;
using RALNOFEN.Extensions;
using RALNOFEN.Mathematics;
using UnityEngine;
using UnityEngine.UI;

using Stimuli;
using RALNOFEN.UI.Dialogs;

public class BatteryStageUIInfo
{
    protected GameObject Button { get; private set; }
    public BatteryStageInfo StageInfo { get; private set; }

    public BatteryStageUIInfo(BatteryStageInfo stageInfo)
    {
        StageInfo = stageInfo;
    }

    public void AddToUI(GameObject container, BatteryCustomizationUI manager, GameObject template)
    {
        Button = UnityEngine.Object.Instantiate(template);
        Button.transform.SetParent(container.transform, false);
        Button.gameObject.name = "StageButton";

        Button.GetComponentInChildren<Text>().text = StageInfo.DisplayText;
        Button.GetComponent<Button>().onClick.AddListener(() =>
        {
            manager.BatteryButtonPressed(this);
        });
        SetButtonState(false);
    }

    public void RefreshName()
    {
        if (Button != null)
        {
            Button.GetComponentInChildren<Text>().text = StageInfo.DisplayText;
        }
    }

    public void SetButtonState(bool active)
    {
        Button.GetComponent<ListViewButtonControl>().SetButtonState(active);
    }

    /// <summary>
    /// The button is detached first so it leaves the container's children right away, because
    /// Destroy takes effect only later in the frame.
    /// </summary>
    public void DestroyButton()
    {
        Button.transform.SetParent(null);
        UnityEngine.Object.Destroy(Button);
        Button = null;
    }

    public void SetButtonPosition(int position)
    {
        if (Button.transform.GetSiblingIndex() != position)
        {
            Button.transform.SetSiblingIndex(position);
        }
    }

    /// <summary>
    /// Moves relative to the current sibling index. The caller checks the bounds.
    /// </summary>
    public void AdjustButtonPosition(int adjustment)
    {
        int index = Button.transform.GetSiblingIndex();
        int next = index + adjustment;
        Button.transform.SetSiblingIndex(next);
    }

    /// <summary>
    /// Expects the hierarchy button, then layout container, then two more levels up to the
    /// ScrollRect. Example: 10 buttons of height 30 with spacing 10 and a viewport of 200 give
    /// 400-200=200 scrollable; a button 160 below the top gives 0.8, so verticalNormalizedPosition
    /// becomes 0.2, where 1 is the top.
    /// </summary>
    public void SetProperScrollPosition()
    {
        VerticalLayoutGroup verticalLayoutGroup = Button.transform.parent.GetComponent<VerticalLayoutGroup>();
        if (verticalLayoutGroup == null)
        {
            Debug.LogError("No Vertical Layout Group!");
            return;
        }

        ScrollRect scrollRect = Button.transform.parent.parent.parent.GetComponent<ScrollRect>();
        if (scrollRect == null)
        {
            Debug.LogError("No scrollrect!");
            return;
        }

        // Don't bother scrolling if it's already visible.
        if (scrollRect.viewport.IsChildFullyVisible(Button.GetComponent<RectTransform>()))
        {
            return;
        }

        float spacing = verticalLayoutGroup.spacing;
        float heightPerButton = Button.GetComponent<RectTransform>().rect.height;
        float buttonY = Button.transform.position.y;
        float topButtonY = Button.transform.parent.GetChild(0).transform.position.y;
        float viewPortHeight = scrollRect.GetComponent<RectTransform>().rect.height;
        int count = Button.transform.parent.childCount;

        float percent = GeneralMath.Clamp((topButtonY - buttonY)/((count * (heightPerButton + spacing)) - viewPortHeight), 0f, 1f);
        scrollRect.verticalNormalizedPosition = 1-percent;
    }
}
