/*
 * Keeps a stack of UI pages with an invisible RootPage at the bottom. Pages are loaded from
 * Resources by name, created once, initialized once and cached. Pushing shows the new page and
 * passes it the page below. Popping hides and removes pages from the top and then reshows the new
 * top. The coroutine pop variants call End and wait while IsEnding before hiding each page.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIPageManager : MonoBehaviour
{
    public abstract class UIPage : MonoBehaviour
    {
        public abstract string Name { get; }
        public abstract UIPanel PagePanel { get; }

        public abstract void Show(UIPageManager.UIPage topPage);
        public abstract void Hide();
        public abstract void Initialize(UIPageManager manager);

        /// <summary>
        /// With these defaults, IsEnding is false and End does nothing, so the coroutine pops do
        /// not wait for such pages.
        /// </summary>
        public virtual bool IsEnding
        {
            get
            {
                return false;
            }
        }

        public virtual void End()
        {
        }
    }

    /// <summary>
    /// The count includes RootPage, so it is 1 when nothing has been pushed.
    /// </summary>
    public int StakeCount { get { return pageStack.Count; } }

    RootPage rootPage;
    public string uiPath = "UILocal/Prefabs/";

    Dictionary<string, UIPage> pageMap = new Dictionary<string, UIPage>();
    List<UIPage> pageStack = new List<UIPage>();

    public void Initialize(IEnumerable<string> pages, UIPanel rootPanel)
    {
        // Initialize must run before PushPage, since the root must sit at index 0 to give the
        // first page a page below it.
        rootPage = new GameObject("_ROOT_").AddComponent<RootPage>();
        rootPage.rootPanel = rootPanel;
        pageStack.Add(rootPage);
    }

    public UIPage PushPage(string pageName)
    {
        // Pages are cached by name, so pushing the same name twice puts the same object on the
        // stack twice.
        UIPage page = GetPage(pageName);

        pageStack.Add(page);
        // After the Add, index Count-2 is the previous top, which is passed to Show.
        page.Show(pageStack[pageStack.Count - 2]);
        page.PagePanel.gameObject.transform.localPosition = new Vector3(0, 0, -50);
        return page;
    }

    public void PopPage()
    {
        // The root cannot be popped; this throws while only RootPage remains.
        if (pageStack.Count <= 1)
        {
            throw new System.InvalidOperationException("Page stack empty.");
        }

        pageStack[pageStack.Count - 1].Hide();
        pageStack.RemoveAt(pageStack.Count - 1);
        // Skip RootPage
        if (pageStack.Count > 1)
            pageStack[pageStack.Count - 1].Show(pageStack[pageStack.Count - 2]);
    }

    public void PopPagesTo(int to)
    {
        // Stops at Count == to+2, leaving the root plus pushed pages 0 to `to`. For example, to=0
        // keeps only the first pushed page, which then needs at least one pushed page to reshow.
        while (pageStack.Count > to + 1 + 1) // + RootPage
        {
            pageStack[pageStack.Count - 1].Hide();
            pageStack.RemoveAt(pageStack.Count - 1);
        }

        pageStack[pageStack.Count - 1].Show(pageStack[pageStack.Count - 2]);
    }

    public void PopPagesTo(string name)
    {
        // Pops until the top page has this name; if the top already matches, nothing is hidden and
        // it is only shown again.
        while (pageStack[pageStack.Count - 1].Name != name)
        {
            pageStack[pageStack.Count - 1].Hide();
            pageStack.RemoveAt(pageStack.Count - 1);
        }

        pageStack[pageStack.Count - 1].Show(pageStack[pageStack.Count - 2]);
    }
    #region Pop Page To , with callback (Block until pages end)
    /// <summary>
    /// Must be run with StartCoroutine. It waits one frame at a time while the top page is still
    /// ending.
    /// </summary>
    public IEnumerator PopPagesTo(int to,System.Action cb)
    {
        while (pageStack.Count > to + 1 + 1) // + RootPage
        {
            pageStack[pageStack.Count - 1].End();
            while (pageStack[pageStack.Count - 1].IsEnding)
            {
                yield return null;
            }
            pageStack[pageStack.Count - 1].Hide();
            pageStack.RemoveAt(pageStack.Count - 1);
        }

        pageStack[pageStack.Count - 1].Show(pageStack[pageStack.Count - 2]);
        if (cb!=null)
        {
            cb();
        }
    }

    public IEnumerator PopPagesTo(string name,System.Action cb)
    {
        while (pageStack[pageStack.Count - 1].Name != name)
        {
            pageStack[pageStack.Count - 1].End();
            while (pageStack[pageStack.Count - 1].IsEnding)
            {
                yield return null;
            }
            pageStack[pageStack.Count - 1].Hide();
            pageStack.RemoveAt(pageStack.Count - 1);
        }

        pageStack[pageStack.Count - 1].Show(pageStack[pageStack.Count - 2]);
        if (cb != null)
        {
            cb();
        }
    }
    #endregion

    public UIPage Peek()
    {
        // After Initialize the stack is never empty, so this returns RootPage when nothing is
        // pushed.
        if (pageStack.Count == 0)
            return null;
        return pageStack[pageStack.Count - 1];
    }

    private UIPage GetPage(string name)
    {
        if (!pageMap.ContainsKey(name))
        {

            // The prefab path is uiPath plus the page name, and the prefab must carry a UIPage
            // component.
            pageMap.Add(name, (Object.Instantiate(Resources.Load(uiPath + name)) as GameObject).GetComponent<UIPage>());

            pageMap[name].Initialize(this);
        }

        return pageMap[name];
    }
    /// <summary>
    /// Gets the top page.
    /// </summary>
    /// <returns>The top page.</returns>
    public UIPage GetTopPage()
    {
        // Unlike Peek, this throws when only RootPage is on the stack.
        if (pageStack.Count <= 1)
        {
            throw new System.InvalidOperationException("Page stack empty.");
        }
        else
            return pageStack[pageStack.Count - 1];
    }
}
