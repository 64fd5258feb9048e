/*
 * Checks two UI pieces against the running engine. A TouchScrollPanel built from prefabs and a
 * Properties object pages seven strings three at a time, while the test records what
 * makeItemCallback writes into each item and which pages scrollPageChanged reports, then reads the
 * shown values back through Visible. A UIPageManager pushes, pops and re-pushes pages by view
 * name, and a UIMessageBox is answered by sending OnClick to its button.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class UITests : EngineTest
    {
        [Fact]
        public void ScrollListMakesOnePageOfItemsAndTurnsThroughTheData()
        {
            // Seven values at three per page give pages 0, 1 and 2, holding a to c, d to f, and g
            // alone.
            object[] data = new object[] { "a", "b", "c", "d", "e", "f", "g" };
            Dictionary<GameObject, object> shown = new Dictionary<GameObject, object>();
            List<int> pagesReported = new List<int>();
            TouchScrollPanel.Properties properties = new TouchScrollPanel.Properties();
            properties.itemPrefab = Resources.Load("UILocal/Prefabs/MultipleLabel") as GameObject;
            properties.Data = data;
            properties.itemsPerPage = 3;
            properties.pageDistance = 600f;
            properties.layoutCallback = delegate(GameObject[] items) { };
            // Keyed by item object, so an item filled again keeps only its latest value.
            properties.makeItemCallback = delegate(GameObject item, object value, string adapter) { shown[item] = value; };
            properties.scrollPageChanged = delegate(TouchScrollPanel src) { pagesReported.Add(src.Page); };

            TouchScrollPanel panel = TouchScrollPanel.CreatePanel(new GameObject("contents"), Resources.Load("UILocal/Prefabs/SimpleScrollPanel") as GameObject, properties);
            panel.ExtractItems();
            Assert.Equal(new object[] { "a", "b", "c" }, Visible(shown));

            panel.NextPage();
            Run(1f);
            panel.NextPage();
            Run(1f);
            Assert.Equal(2, panel.Page);
            Assert.Equal(new object[] { "g" }, Visible(shown));
            Assert.Equal(new List<int> { 1, 2 }, pagesReported);

            // Turning past the last page leaves Page at 2.
            panel.NextPage();
            Run(1f);
            Assert.Equal(2, panel.Page);
        }

        [Fact]
        public void PagesFromTheirViewsStackAndPopAndAMessageBoxAnswersItsTappedButton()
        {
            UIPanel rootPanel = new GameObject("rootPanel").AddComponent<UIPanel>();
            UIPageManager pages = new GameObject("UIPageManager").AddComponent<UIPageManager>();
            pages.Initialize(null, rootPanel);

            UIPageManager.UIPage loading = pages.PushPage("UpdateLoadingPage");
            UIPageManager.UIPage frame = pages.PushPage("UpdatePageTopFrame");
            // Two pushes give a count of 3, so the stack already holds one page before them.
            Assert.Equal(3, pages.StakeCount);
            Assert.Same(frame, pages.GetTopPage());
            pages.PopPagesTo(loading.Name);
            Assert.Same(loading, pages.GetTopPage());
            // Re-pushing a popped view returns the same page object, not a new one.
            Assert.Same(frame, pages.PushPage("UpdatePageTopFrame"));
            pages.PopPage();
            pages.PopPage();
            Assert.Equal(1, pages.StakeCount);

            bool answered = false;
            UIMessageBox box = UIMessageBox.Show(rootPanel, "Title", "Information", "OK", delegate() { answered = true; });
            Run(1f);
            UICamera.Notify(GameObject.Find("MessageBoxOK"), "OnClick", null);
            Run(1f);
            Assert.True(answered);
            // Unity's == reports a destroyed object as null, so this checks that the tap closed
            // the box.
            Assert.True(box == null);
        }

        /// <summary>
        /// Lists the values of items still active in the hierarchy, each once, in ordinal order; on
        /// the last page only the item holding g is active, giving ["g"].
        /// </summary>
        static List<object> Visible(Dictionary<GameObject, object> shown)
        {
            List<object> list = new List<object>();
            foreach (KeyValuePair<GameObject, object> pair in shown)
                if (pair.Key != null && pair.Key.activeInHierarchy && !list.Contains(pair.Value)) list.Add(pair.Value);
            list.Sort(delegate(object x, object y) { return string.CompareOrdinal((string)x, (string)y); });
            return list;
        }
    }
}
