/*
 * Divides the square play area into a fixed 20 by 20 matrix of GridBox cells, each holding a list
 * of enemies, so nearby enemies can be found without scanning all of them. Positions are mapped to
 * cell indices with clamping, so points outside the area fall into the edge cells. GetNearbyTiles
 * collects the 3 by 3 block around a position, and GetNearbyEnemies and GetNearbyEnemyShips
 * flatten the enemy lists of that block.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FunGame
{
    /// <summary>
    /// One cell of the grid: its rectangle and the enemies currently listed for it. Grid reads
    /// these lists but never adds to them.
    /// </summary>
    public class GridBox
    {
        private Rectangle box;
        private List<Enemy> enemies = new List<Enemy>();
        public List<Enemy> Enemies { get { return enemies; } }

        public GridBox(Point pos, Point dim)
        {
            box.X = pos.X;
            box.Y = pos.Y;
            box.Width = dim.X;
            box.Height = dim.Y;
        }

        public void Draw(SpriteBatch batch, Vector2 camPos)
        {
        }
    }
    
    /// <summary>
    /// The play area runs from -gameArea to +gameArea on each axis and is split into numTilesX by
    /// numTilesY equal cells.
    /// </summary>
    public class Grid
    {
        private const int numTilesX = 20;
        private const int numTilesY = 20;
        private int tileWidth;
        private int tileHeight;
        private Vector2 gameArea;
        private GridBox[,] tiles = new GridBox[numTilesX, numTilesY];
        
        public Grid(Vector2 _gameArea)
        {
            gameArea = _gameArea;
            // The float is cast to int before doubling, so a gameArea.X of 5000.7 gives 5000 * 2 /
            // 20 = 500; any remainder of the division is left uncovered at the positive edge.
            tileWidth = (int)gameArea.X * 2 / numTilesX; // We multiply by 2 since the gamearea is from -size to size
            tileHeight = (int)gameArea.Y * 2 / numTilesY; // We multiply by 2 since the gamearea is from -size to size
            for (int i = 0; i < numTilesX; i++)
            {
                for (int j = 0; j < numTilesY; j++)
                {
                    // Cells start at the negative corner; with a width of 500 and gameArea.X of
                    // 5000, column i covers -5000 + 500i up to 500 more.
                    Point startingPoint = new Point(-(int)gameArea.X + i * tileWidth, -(int)gameArea.Y + j * tileHeight);
                    Point dimension = new Point(tileWidth, tileHeight);
                    GridBox gridBox = new GridBox(startingPoint, dimension);
                    tiles[i, j] = gridBox;
                }
            }
        }

        /// <summary>
        /// Out-of-range indices are clamped to the nearest edge cell instead of throwing.
        /// </summary>
        private GridBox GetTile(int i, int j)
        {
            // Just giving you the tile that lies in the matrix
            if (i < 0) { i = 0; }
            if (j < 0) { j = 0; }
            if (i >= numTilesX) { i = numTilesX - 1; }
            if (j >= numTilesY) { j = numTilesY - 1; }
            return tiles[i, j];
        }

        public GridBox Quantize(Vector2 position)
        {
            // Gives the nearest tile to a specific position
            int x = ((int)position.X + tileWidth / 2 + (int)gameArea.X) / tileWidth;
            int y = ((int)position.Y + tileHeight / 2 + (int)gameArea.Y) / tileHeight;
            if (x < 0) { x = 0; }
            if (y < 0) { y = 0; }
            if (x >= numTilesX) { x = numTilesX - 1; }
            if (y >= numTilesY) { y = numTilesY - 1; }
            return GetTile(x, y);
        }

        public Point GetIndex(Vector2 position)
        {
            // Same index formula and clamping as Quantize, returning the indices instead of the
            // cell.
            int x = ((int)position.X + tileWidth / 2 + (int)gameArea.X) / tileWidth;
            int y = ((int)position.Y + tileHeight / 2 + (int)gameArea.Y) / tileHeight;
            if (x < 0) { x = 0; }
            if (y < 0) { y = 0; }
            if (x >= numTilesX) { x = numTilesX - 1; }
            if (y >= numTilesY) { y = numTilesY - 1; }
            return new Point(x, y);
        }

        /// <summary>
        /// The clamped lookups mean that on an edge or corner the same cell is returned several
        /// times, so the list always holds nine entries but can repeat cells.
        /// </summary>
        public List<GridBox> GetNearbyTiles(Vector2 pos)
        {
            Point index = GetIndex(pos);

            GridBox gridBox = GetTile(index.X, index.Y);
            GridBox topLeft = GetTile(index.X - 1, index.Y);
            GridBox topRight = GetTile(index.X + 1, index.Y);
            GridBox bottom = GetTile(index.X, index.Y + 1);
            GridBox top = GetTile(index.X, index.Y - 1);
            GridBox bottomLeft = GetTile(index.X - 1, index.Y + 1);
            GridBox bottomRight = GetTile(index.X + 1, index.Y + 1);
            GridBox topLeft2 = GetTile(index.X - 1, index.Y - 1);
            GridBox topRight2 = GetTile(index.X + 1, index.Y - 1);

            List<GridBox> nearbyTiles = new List<GridBox>();
            nearbyTiles.Add(gridBox);
            nearbyTiles.Add(bottom);
            nearbyTiles.Add(top);
            nearbyTiles.Add(topLeft);
            nearbyTiles.Add(topRight);
            nearbyTiles.Add(bottomLeft);
            nearbyTiles.Add(bottomRight);
            nearbyTiles.Add(topLeft2);
            nearbyTiles.Add(topRight2);
            return nearbyTiles;
        }

        /// <summary>
        /// Enemies are copied in cell order; a cell that appears twice in the nearby list adds its
        /// enemies twice.
        /// </summary>
        public List<Enemy> GetNearbyEnemies(Vector2 pos)
        {
            List<GridBox> nearbyTiles = GetNearbyTiles(pos);
            List<Enemy> enemies = new List<Enemy>();
            foreach (GridBox gridBox in nearbyTiles)
            {
                foreach (Enemy enemy in gridBox.Enemies)
                {
                    enemies.Add(enemy);
                }
            }

            return enemies;
        }
        /// <summary>
        /// Same walk as GetNearbyEnemies, collecting each enemy's Ship instead of the enemy.
        /// </summary>
        public List<Ship> GetNearbyEnemyShips(Vector2 pos)
        {
            List<GridBox> nearbyTiles = GetNearbyTiles(pos);
            List<Ship> enemies = new List<Ship>();
            foreach (GridBox gridBox in nearbyTiles)
            {
                foreach (Enemy enemy in gridBox.Enemies)
                {
                    enemies.Add(enemy.Ship);
                }
            }

            return enemies;
        }

        public void Draw(SpriteBatch batch, Vector2 camPos)
        {
            for(int i = 0; i < numTilesX; i++)
            {
                for (int j = 0; j < numTilesY; j++)
                {
                    tiles[i, j].Draw(batch, camPos);
                }
            }
        }
    }
}
