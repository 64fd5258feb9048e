/*
 * Builds a small scene of box colliders, scans it with PathFindGridScanner into a PathFindData
 * grid, and checks the grid's size, which cells are blocked and how many neighbour links cells
 * get. ScanField creates the four trigger cubes and the "Collider" group before the scanner's
 * Init, which reads the scene.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PathFindTests : EngineTest
    {
        static GameObject Box(string name, Vector3 position, Transform parent)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<BoxCollider>();
            // The parent is set first, so the position assigned next is the world position the box
            // keeps.
            go.transform.parent = parent;
            go.transform.position = position;
            return go;
        }

        /// <summary>The battle field between its four trigger cubes, with one box in its "Collider" group.</summary>
        static PathFindData ScanField(Vector3 obstacle)
        {
            // The four cubes sit 2.5 units from the origin on x and z, so the field spans 5 units
            // on each axis.
            Box("Trigger Cube Right", new Vector3(-2.5f, 0f, 0f), null);
            Box("Trigger Cube Left", new Vector3(2.5f, 0f, 0f), null);
            Box("Trigger Cube Top", new Vector3(0f, 0f, -2.5f), null);
            Box("Trigger Cube Bottom", new Vector3(0f, 0f, 2.5f), null);
            Box("Rock", obstacle, new GameObject("Collider").transform);

            PathFindGridScanner scanner = new PathFindGridScanner();
            scanner.Init(new GameObject("Field"), new string[0]);
            PathFindData data = new PathFindData();
            data.Init(scanner);
            return data;
        }

        [Fact]
        public void ScannedGridBlocksTheCellsUnderABoxAndNoOthers()
        {
            PathFindData data = ScanField(new Vector3(1f, 0f, -1f));

            // The field gets 60 cells along each axis.
            Assert.Equal(60, data.SizeX);
            Assert.Equal(60, data.SizeY);
            Assert.True(data.CheckObstacle(new Vector3(1f, 0f, -1f)));
            // This point is 0.4 from the rock's centre on x and z, inside a default unit
            // BoxCollider's half size of 0.5, while each false case below is at least one unit off
            // on x or z.
            Assert.True(data.CheckObstacle(new Vector3(1.4f, 0f, -0.6f)));
            Assert.False(data.CheckObstacle(new Vector3(-1f, 0f, 1f)));
            Assert.False(data.CheckObstacle(new Vector3(1f, 0f, 1f)));
            Assert.False(data.CheckObstacle(new Vector3(2f, 0f, -1f)));
        }

        [Fact]
        public void NeighbourLinksStayInsideTheGrid()
        {
            PathFindData data = ScanField(Vector3.zero);

            // A corner cell gets 2 links, an edge cell 3 and an interior cell 4, so links are
            // four-way and none points off the grid.
            Assert.Equal(2, data.RowCol(0, 0).m_arLinkNodeList.Count);
            Assert.Equal(3, data.RowCol(5, 0).m_arLinkNodeList.Count);
            Assert.Equal(4, data.RowCol(5, 5).m_arLinkNodeList.Count);
            // Valid rows are 0 to 59, so row 60 gives -1.
            Assert.Equal(-1, data.GetIndexByRowCol(60, 0));
        }
    }
}
