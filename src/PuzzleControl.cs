/*
 * Shows a sliding-tile puzzle. A picture is scaled to the largest square that fits, cut into 3x3
 * or 4x4 tiles, and the bottom-right tile is replaced by a black gap. OnPaint builds the tiles
 * whenever _imagePieces is null, so each menu action just clears that list and invalidates. Left
 * clicks in the gap's row or column slide the tiles between the click and the gap toward it, and
 * Scramble reuses this through fake clicks. The picture is either a user-picked file or a random
 * readable entry from the constructor's media list, with a built-in resource as fallback.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MyFamily.Shared.Interfaces;
using System.IO;
using System.ComponentModel;
using FTM.UI.Common.Properties;

namespace FTM.UI.Common
{
    [ToolboxItem(false)]
    public class PuzzleControl : ContainerControl
    {
        #region graphic variables
        /// <summary>
        /// Tiles by row then column. Null means the board is rebuilt on the next paint, which also
        /// undoes any scrambling.
        /// </summary>
        private List<List<Image>> _imagePieces;
        private int _piecesPerSide = 3;
        private int _pieceSize;
        /// <summary>
        /// The gap's position is tracked by _blackRow and _blackCol rather than searched for.
        /// </summary>
        private Image _blackPiece;
        private int _blackRow;
        private int _blackCol;
        private IList<IMedia> _mediaList;
        /// <summary>
        /// Static, so the chosen picture is shared by every instance and outlives any one control;
        /// null selects the built-in default image.
        /// </summary>
        private static string _fileName;
        private int _puzzleSize;
        #endregion
        /// <summary>
        /// Only picks a picture; the tiles are built on the first paint, once the control has a
        /// size.
        /// </summary>
        public PuzzleControl(IList<IMedia>mediaList)
        {
            try
            {
                _mediaList = mediaList;
                // set initial random image
                RandomImage(this, null);
            }
            catch
            {
            }
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                if (_imagePieces == null)
                {
                    _imagePieces = new List<List<Image>>();
                    Image image = null;
                    // Any load failure falls back to the default resource image.
                    if (_fileName != null)
                    {
                        try
                        {
                            image = Image.FromFile(_fileName);
                        }
                        catch
                        {
                            image = Resources.Default;
                        }
                    }
                    else
                        image = Resources.Default;
                    // determine which dimension is smaller and base puzzle on that
                    _puzzleSize = ClientRectangle.Width;
                    // The square side is the smaller client dimension rounded down to a multiple
                    // of the tile count: a 400x310 client at 3x3 gives 309 and 103-pixel tiles.
                    if (_puzzleSize > ClientRectangle.Height)
                        _puzzleSize = ClientRectangle.Height;
                    _puzzleSize = (_puzzleSize / _piecesPerSide) * _piecesPerSide;
                    _pieceSize = _puzzleSize / _piecesPerSide;
                    // re-size the image
                    Bitmap bitmap = new Bitmap(_puzzleSize, _puzzleSize);
                    Graphics g = Graphics.FromImage(bitmap);
                    g.DrawImage(image, 0, 0, _puzzleSize, _puzzleSize);
                    // The source image is disposed once drawn into the scaled bitmap; only that
                    // bitmap is cut up.
                    image.Dispose();
                    image = null;
                    Rectangle sourceRectangle = new Rectangle(0, 0, _pieceSize, _pieceSize);
                    // build an array of individual pictures
                    // the last one is a black spot for the puzzle
                    for (int r = 0; r < _piecesPerSide; r++)
                    {
                        _imagePieces.Add(new List<Image>());
                        for (int c = 0; c < _piecesPerSide; c++)
                        {
                            // The bottom-right cell becomes the all-black gap tile.
                            if ((r == _piecesPerSide - 1) && (c == _piecesPerSide - 1))
                            {
                                _blackPiece = new Bitmap(_pieceSize, _pieceSize);
                                _imagePieces[r].Add(_blackPiece);
                                Graphics.FromImage(_imagePieces[r][c]).FillRectangle(Brushes.Black, new Rectangle(0, 0, _pieceSize, _pieceSize));
                            }
                            else
                            {
                                _imagePieces[r].Add(new Bitmap(_pieceSize, _pieceSize));
                                Graphics g1 = Graphics.FromImage(_imagePieces[r][c]);
                                Rectangle destinationRectangle = new Rectangle(c * _pieceSize, r * _pieceSize, _pieceSize, _pieceSize);
                                // Copies the tile-sized area at column c, row r of the scaled
                                // bitmap into the whole tile. DrawImage takes the destination
                                // first, so destinationRectangle here is the area read.
                                g1.DrawImage(bitmap, sourceRectangle, destinationRectangle, GraphicsUnit.Pixel);
                                // add embossed edges to the pieces
                                int adjustment = 30;    // luminance glow
                                // Brightens the two top pixel rows and darkens the two bottom
                                // ones, then does the same for the left and right columns, giving
                                // each tile a raised edge.
                                for (int p = 0; p < _pieceSize; p++)
                                {
                                    AdjustPixel((Bitmap)_imagePieces[r][c], p, 0, adjustment);
                                    AdjustPixel((Bitmap)_imagePieces[r][c], p, 1, adjustment);
                                    AdjustPixel((Bitmap)_imagePieces[r][c], p, _pieceSize - 1, -adjustment);
                                    AdjustPixel((Bitmap)_imagePieces[r][c], p, _pieceSize - 2, -adjustment);
                                }
                                for (int p = 0; p < _pieceSize; p++)
                                {
                                    AdjustPixel((Bitmap)_imagePieces[r][c], 0, p, adjustment);
                                    AdjustPixel((Bitmap)_imagePieces[r][c], 1, p, adjustment);
                                    AdjustPixel((Bitmap)_imagePieces[r][c], _pieceSize - 1, p, -adjustment);
                                    AdjustPixel((Bitmap)_imagePieces[r][c], _pieceSize - 2, p, -adjustment);
                                }
                            }
                        }
                        // set the initial black spot position
                        _blackRow = _piecesPerSide - 1;
                        _blackCol = _piecesPerSide - 1;
                    }
                }
                // paint the pieces
                for (int r = 0; r < _piecesPerSide; r++)
                    for (int c = 0; c < _imagePieces[r].Count; c++)
                        e.Graphics.DrawImage(_imagePieces[r][c], c * _pieceSize, r * _pieceSize, _pieceSize, _pieceSize);
            }
            catch
            {   // draw something - if all else fails it paints an error line
                e.Graphics.DrawString(Shared.GlobalStrings.Error, new Font(FontFamily.GenericSansSerif, 10), Brushes.Black, 10, 10);
            }
        }
        /// <summary>
        /// Adds adjustment to each of R, G and B, clamped to 0..255: (240, 100, 20) with +30
        /// becomes (255, 130, 50), and with -30 becomes (210, 70, 0). FromArgb with three values
        /// makes the result fully opaque.
        /// </summary>
        private Color Adjust(Color color, int adjustment)
        {
            if (adjustment > 0)
                return Color.FromArgb((color.R + adjustment > 255) ? 255 : color.R + adjustment,
                    (color.G + adjustment > 255) ? 255 : color.G + adjustment,
                    (color.B + adjustment > 255) ? 255 : color.B + adjustment);
            else
                return Color.FromArgb((color.R + adjustment < 0) ? 0 : color.R + adjustment,
                    (color.G + adjustment < 0) ? 0 : color.G + adjustment,
                    (color.B + adjustment < 0) ? 0 : color.B + adjustment);
        }
        /// <summary>
        /// Uses GetPixel/SetPixel; tile building calls it eight times per pixel position along the
        /// edge.
        /// </summary>
        private void AdjustPixel(Bitmap bmp, int x, int y, int adjustment)
        {
            Color c = bmp.GetPixel(x, y);
            bmp.SetPixel(x, y, Adjust(c, adjustment));
        }
        #region available actions
        /// <summary>
        /// Clearing the tiles makes the next paint rebuild an ordered board and recompute the tile
        /// size for the new count.
        /// </summary>
        protected void ThreeByThree(object sender, EventArgs e)
        {
            _piecesPerSide = 3;
            _imagePieces = null;
            Invalidate();
        }
        protected void FourByFour(object sender, EventArgs e)
        {
            _piecesPerSide = 4;
            _imagePieces = null;
            Invalidate();
        }
        /// <summary>
        /// Makes 100 fake left clicks, each 10 px inside a random cell of the gap's current row or
        /// column. Every move is therefore a legal slide, and the board stays solvable. With 100-px
        /// tiles and the gap in row 2, a row move to column 0 clicks (10, 210).
        /// </summary>
        protected void Scramble(object sender, EventArgs e)
        {
            try
            {
                Random rand = new Random();
                // move the black spot randomly about the board for a while
                for (int i = 0; i < 100; i++)
                {
                    Point pt;
                    if (rand.Next(2) == 1)
                    {   // move the black spot to a random position on the current row
                        pt = new Point(rand.Next(_piecesPerSide) * _pieceSize + 10, (_blackRow * _pieceSize) + 10);
                    }
                    else
                    {   // move the black spot to a random position on the current column
                        pt = new Point((_blackCol * _pieceSize) + 10, rand.Next(_piecesPerSide) * _pieceSize + 10);
                    }
                    // fake a mouse click at the position
                    MouseEventArgs e1 = new MouseEventArgs(MouseButtons.Left, 1, pt.X, pt.Y, 0);
                    OnMouseClick(e1);
                }
            }
            catch
            {   /* do nothing */
            }
            this.Invalidate();
        }
        /// <summary>
        /// Stores the chosen path in the shared static _fileName; the file is only read at the next
        /// paint, where a failed load shows the default image.
        /// </summary>
        protected void Open(object sender, EventArgs e)
        {
            try
            {   // get image file name
                using (FileDialog dlg = new OpenFileDialog())
                {   // display dialog
                    dlg.Title = Shared.GlobalStrings.OpenImage;
                    dlg.Filter = Shared.GlobalStrings.GraphicFiles + " (*.jpg; *.gif; *.bmp)|*.jpg;*.gif;*.bmp";
                    if (DialogResult.OK == dlg.ShowDialog())
                    {   // mark for paint
                        _fileName = dlg.FileName; // file name comes with full path name
                        _imagePieces = null; // a flag that the image needs to be redisplayed
                        Invalidate();
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Rebuilding from the current picture puts every tile back in order.
        /// </summary>
        protected void Restore(object sender, EventArgs e)
        {
            _imagePieces = null; // a flag that the image needs to be redisplayed
            Invalidate();
        }
        /// <summary>
        /// Starts at a random index and scans forward for the first media file that exists and
        /// loads with a non-zero size; if there is none, it scans from 0 up to the start index.
        /// Each test image is disposed. When nothing qualifies, _fileName keeps its previous value.
        /// </summary>
        protected void RandomImage(object sender, EventArgs e)
        {
            try
            {
                Random rand = new Random();
                if ((_mediaList != null) && (_mediaList.Count > 0))
                {   // search forward
                    int randPos = rand.Next(_mediaList.Count);
                    for (; randPos < _mediaList.Count; randPos++)
                    {
                        if (File.Exists(_mediaList[randPos].Filename))
                        {
                            try
                            {
                                System.Drawing.Image test = System.Drawing.Image.FromFile(_mediaList[randPos].Filename);
                                if ((test.Height > 0) && (test.Width > 0))
                                {   // we're good
                                    _fileName = _mediaList[randPos].Filename;
                                    test.Dispose();
                                    test = null;
                                    break;
                                }
                                test.Dispose();
                                test = null;
                            }
                            catch
                            {   /* try again */
                            }
                        }
                    }
                    // The forward scan breaks only on success, leaving randPos on an existing
                    // file; otherwise randPos equals Count and the backward scan runs.
                    if ((randPos >= _mediaList.Count) || !File.Exists(_mediaList[randPos].Filename))
                    {   // search backward
                        for (int pos = 0; pos < randPos; pos++)
                            if (File.Exists(_mediaList[pos].Filename))
                            {
                                try
                                {
                                    System.Drawing.Image test = System.Drawing.Image.FromFile(_mediaList[pos].Filename);
                                    if ((test.Height > 0) && (test.Width > 0))
                                    {   // we're good
                                        _fileName = _mediaList[pos].Filename;
                                        test.Dispose();
                                        test = null;
                                        break;
                                    }
                                    test.Dispose();
                                    test = null;
                                }
                                catch
                                {   /* try again */
                                }
                            }
                    }
                }
            }
            catch
            {   /* do nothing */
            }
            // The board is rebuilt even when no new file was found.
            _imagePieces = null; // a flag that the image needs to be redisplayed
            Invalidate();
        }
        #endregion
        #region mouse events
        /// <summary>
        /// Offers the other board size, scramble, restore and open, plus a random picture only when
        /// the media list has entries; a new menu is built on each right click.
        /// </summary>
        private void DoRightMouse(MouseEventArgs e)
        {
            try
            {
                ContextMenu menu = new ContextMenu();
                // display change image size menu option
                if (_piecesPerSide == 4)
                    menu.MenuItems.Add(new MenuItem("3 x 3", new EventHandler(ThreeByThree)));
                else
                    menu.MenuItems.Add(new MenuItem("4 x 4", new EventHandler(FourByFour)));
                // display scramble option
                menu.MenuItems.Add(new MenuItem(Shared.GlobalStrings.ScrambleImage, new EventHandler(Scramble)));
                // display restore option
                menu.MenuItems.Add(new MenuItem(Shared.GlobalStrings.RestoreImage, new EventHandler(Restore)));
                // display select image from hard drive
                menu.MenuItems.Add(new MenuItem(Shared.GlobalStrings.SelectImage, new EventHandler(Open)));
                // only display the following if there are local saved images
                if ((_mediaList != null) && (_mediaList.Count > 0))
                    menu.MenuItems.Add(new MenuItem(Shared.GlobalStrings.RandomImageFromMyFile, new EventHandler(RandomImage)));
                menu.Show(this, e.Location);
            }
            catch
            {
            }
        }
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            try
            {   // handle right-mouse here
                if (e.Button == MouseButtons.Right)
                    DoRightMouse(e);
                else
                {   // re-calculate image sizes in case we re-sized the window
                    // Applies the same size rule as OnPaint when no tile size has been computed
                    // yet.
                    if (_pieceSize == 0)
                    {
                        // force a default
                        if (_piecesPerSide == 0)
                            _piecesPerSide = 3;
                        // determine which dimension is smaller and base puzzle on that
                        _puzzleSize = ClientRectangle.Width;
                        if (_puzzleSize > ClientRectangle.Height)
                            _puzzleSize = ClientRectangle.Height;
                        _puzzleSize = (_puzzleSize / _piecesPerSide) * _piecesPerSide;
                        _pieceSize = _puzzleSize / _piecesPerSide;
                    }
                    // normal left-clicks, left - slide the black spot
                    Point pt = e.Location;
                    // Maps the click to a cell. Clicks beyond the square, such as in the spare
                    // width of a wide client, give a row or column of at least _piecesPerSide and
                    // are ignored.
                    int row = pt.Y / _pieceSize;
                    int col = pt.X / _pieceSize;
                    if ((row < _piecesPerSide) && (col < _piecesPerSide))
                    {   // valid region - legal moves
                        // Only clicks in the gap's row or column move tiles; a click elsewhere, or
                        // on the gap itself, changes nothing but still repaints.
                        if (row == _blackRow)
                        {   // these are legal horizontal moves on this row
                            if (col < _blackCol)
                            {   // hop left to black spot
                                // Swapping the gap left one cell at a time shifts each tile
                                // between the click and the gap one place right. With the gap at
                                // column 2, a click on column 0 moves tiles 0 and 1 to columns 1
                                // and 2 and leaves the gap at 0.
                                for (int i = _blackCol; i > col; i--)
                                {   // right to left
                                    Image temp = _imagePieces[row][i];
                                    _imagePieces[row][i] = _imagePieces[row][i - 1];
                                    _imagePieces[row][i - 1] = temp;
                                }
                                _blackCol = col;
                            }
                            else if (col > _blackCol)
                            {   // hop right to black spot
                                for (int i = _blackCol; i < col; i++)
                                {   // left to right
                                    Image temp = _imagePieces[row][i];
                                    _imagePieces[row][i] = _imagePieces[row][i + 1];
                                    _imagePieces[row][i + 1] = temp;
                                }
                                _blackCol = col;
                            }
                        }
                        else if (col == _blackCol)
                        {   // these are legal vertical moves in this column
                            if (row < _blackRow)
                            {   // move down
                                // The same swapping for columns: the gap climbs to the clicked
                                // row, and each tile between drops one place.
                                for (int i = _blackRow; i > row; i--)
                                {   // top to bottom
                                    Image temp = _imagePieces[i][col];
                                    _imagePieces[i][col] = _imagePieces[i - 1][col];
                                    _imagePieces[i - 1][col] = temp;
                                }
                                _blackRow = row;
                            }
                            else if (row > _blackRow)
                            {   // move up
                                // The gap moves down to the clicked row, lifting each tile between
                                // up one place.
                                for (int i = _blackRow; i < row; i++)
                                {   // bottom to top
                                    Image temp = _imagePieces[i][col];
                                    _imagePieces[i][col] = _imagePieces[i + 1][col];
                                    _imagePieces[i + 1][col] = temp;
                                }
                                _blackRow = row;
                            }
                        }
                        // repaint puzzle
                        Invalidate();
                    }
                }
            }
            catch
            {   /* do nothing */
            }
        }
        #endregion
    }
}
