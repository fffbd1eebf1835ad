/*
 * Runs a small Breakout game inside a Windows Forms control, driven entirely by painting. Each
 * OnPaint draws one frame into an off-screen bitmap, copies it to the screen, advances the ball,
 * then calls Invalidate and sleeps 20 ms so that the next paint follows. The first paint sets up
 * the paddle, the frame bitmap, a ball and the brick layout. NewGame builds the brick rectangles,
 * and UpdateBricks redraws them into a cached bitmap that every frame reuses. Mouse movement
 * steers the paddle and the wheel changes ball speed; when the cursor leaves the control, an
 * auto-player moves the paddle to follow the ball.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace FTM.UI.Common
{
    [ToolboxItem(false)]
    public class BreakoutControl : ContainerControl
    {
        #region number generator
        /// <summary>
        /// Used only to pick the auto-play offset after paddle hits; NewBall draws from _rand
        /// instead.
        /// </summary>
        private System.Random rand = new Random();
        private Random _rand = new System.Random();
        #endregion
        #region game values
        private int _paddleWidth = 50;
        private int _paddleThickness = 7;
        private int _ballRadius = 3;
        /// <summary>
        /// Starting width only: NewGame shrinks it until a whole number of blocks spans the
        /// control, and the reduced value carries over into later games.
        /// </summary>
        private int _blockWidth = 50;
        private int _blockHeight = 10;
        /// <summary>
        /// Per-axis pixels moved per frame by a newly served ball; the mouse wheel overwrites it
        /// with the current speed.
        /// </summary>
        private int _baseSpeed = 6;
        private int _maxBallSpeed = 25;
        #endregion
        #region calculated game values
        private PointF _ballPosition;
        /// <summary>
        /// Signed step counts per axis. OnPaint moves the ball |X| one-pixel diagonal steps per
        /// frame, so only the sign of Y steers, and its magnitude is just displayed as the speed.
        /// </summary>
        private PointF _ballDirection;
        private Rectangle _paddlePosition;
        private int _paddleYPos;
        private int _blocksPerRow;
        #endregion
        #region graphic variables
        private Bitmap _bitmap;
        private Bitmap _bricks;
        /// <summary>
        /// One list per row; the row index selects from the six-slot brush and pen arrays, so the
        /// row count has to stay at six or fewer.
        /// </summary>
        private List<List<Rectangle>> _blocks;
        private Brush[] _rowBrushes;
        private Pen[] _rowHilightPens;
        private Pen[] _rowShadowPens;
        #endregion
        #region auto-play variables
        /// <summary>
        /// True while the cursor is outside the control; OnPaint then places the paddle under the
        /// ball.
        /// </summary>
        private bool _autoPlay;
        private int _games;
        private int _balls;
        private int _score;
        #endregion
        /// <summary>
        /// Horizontal shift of the auto-player's paddle relative to the ball, chosen again on each
        /// paddle hit.
        /// </summary>
        private int _autoPlayOffset;
        private Font _font;
        public BreakoutControl()
        {
            // Six slots, one per brick row: a fill, a lighter pen for the top and left edges, and
            // a darker pen for the bottom and right edges.
            _rowBrushes = new Brush[6];
            _rowHilightPens = new Pen[6];
            _rowShadowPens = new Pen[6];
            _rowBrushes[0] = Brushes.Red;
            _rowHilightPens[0] = new Pen(Color.FromArgb(255, 221, 221));
            _rowBrushes[1] = Brushes.Green;
            _rowHilightPens[1] = Pens.LightGreen;
            _rowBrushes[2] = Brushes.Yellow;
            _rowHilightPens[2] = Pens.LightYellow;
            _rowBrushes[3] = Brushes.Blue;
            _rowHilightPens[3] = Pens.LightBlue;
            _rowBrushes[4] = Brushes.Purple;
            _rowHilightPens[4] = new Pen(Color.FromArgb(255, 191, 255));
            _rowBrushes[5] = Brushes.Orange;
            _rowHilightPens[5] = new Pen(Color.FromArgb(255, 235, 215));
            _rowShadowPens[0] = Pens.DarkRed;
            _rowShadowPens[1] = new Pen(Color.FromArgb(0, 60, 0));
            _rowShadowPens[2] = new Pen(Color.FromArgb(108, 108, 0));
            _rowShadowPens[3] = new Pen(Color.FromArgb(0, 0, 60));
            _rowShadowPens[4] = new Pen(Color.FromArgb(66, 0, 66));
            _rowShadowPens[5] = new Pen(Color.FromArgb(145, 125, 105));
            _font = new Font(FontFamily.GenericSansSerif, 8);
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            try
            {
                // Ignored during auto-play, when OnPaint positions the paddle instead.
                if (!_autoPlay)
                {
                    int pos = e.X;
                    // Clamps the paddle centre to half a paddle width from each edge; with Width
                    // 400 and a 50 px paddle, X=10 becomes 25 and X=395 becomes 375.
                    if (pos < _paddleWidth / 2)
                        pos = _paddleWidth / 2;
                    if (pos > (Width - (_paddleWidth / 2)))
                        pos = Width - (_paddleWidth / 2);
                    _paddlePosition = new Rectangle(pos - _paddleWidth / 2, _paddleYPos, _paddleWidth, 5);
                }
            }
            catch
            {   // do nothing
            }
        }
        /// <summary>
        /// Left empty so the background is not erased before OnPaint, which copies a full-size
        /// bitmap over the control each frame.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
        /// <summary>
        /// Redraws every remaining block into the cached _bricks bitmap and returns true when no
        /// block was drawn, which OnPaint treats as a cleared board. The bitmap is created once,
        /// sized from the layout at that time, and its height leaves room for the 20-pixel top
        /// margin that NewGame uses.
        /// </summary>
        protected bool UpdateBricks()
        {
            bool finished = true;
            try
            {
                if (_bricks == null)
                    _bricks = new Bitmap((_blocksPerRow * _blockWidth), (_blocks.Count * _blockHeight) + 22);
                Graphics g = Graphics.FromImage(_bricks);
                // clear to white
                g.FillRectangle(Brushes.White, 0, 0, (_blocksPerRow * _blockWidth), (_blocks.Count * _blockHeight) + 22);

                // paint bricks
                for (int r = 0; r < _blocks.Count; r++)
                    for (int c = 0; c < _blocks[r].Count; c++)
                    {   // fill interior
                        g.FillRectangle(_rowBrushes[r], _blocks[r][c]);
                        // draw outline
                        g.DrawRectangle(Pens.Black, _blocks[r][c]);
                        // hilight
                        g.DrawLine(_rowHilightPens[r], _blocks[r][c].Left + 1, _blocks[r][c].Bottom - 1, _blocks[r][c].Left + 1, _blocks[r][c].Top + 1);
                        g.DrawLine(_rowHilightPens[r], _blocks[r][c].Left + 1, _blocks[r][c].Top + 1, _blocks[r][c].Right - 1, _blocks[r][c].Top + 1);
                        // shadow
                        g.DrawLine(_rowShadowPens[r], _blocks[r][c].Right - 1, _blocks[r][c].Top + 1, _blocks[r][c].Right - 1, _blocks[r][c].Bottom - 1);
                        g.DrawLine(_rowShadowPens[r], _blocks[r][c].Left + 1, _blocks[r][c].Bottom - 1, _blocks[r][c].Right - 1, _blocks[r][c].Bottom - 1);
                        // Any drawn block marks the board as unfinished.
                        finished = false;
                    }
                g.Dispose();
            }
            catch
            {
            }
            return finished;
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                // The first paint does the setup in this order: a ball, the paddle row 30 pixels
                // above the bottom, a frame bitmap sized to the control at that moment, then the
                // brick layout.
                if (_bitmap == null)
                {
                    NewBall();
                    _paddleYPos = Height - 30;
                    _paddlePosition = new Rectangle(_paddlePosition.X = (Width / 2) - (_paddleWidth / 2), _paddleYPos, _paddleWidth, _paddleThickness);
                    _bitmap = new Bitmap(Width, Height);
                    NewGame();
                }

                Graphics g = Graphics.FromImage(_bitmap);
                // clear background
                g.FillRectangle(Brushes.White, 0, 0, Width, Height);
                // draw bricks
                g.DrawImage(_bricks, 0, 0);
                // draw ball
                g.FillEllipse(Brushes.Black, _ballPosition.X - _ballRadius, _ballPosition.Y - _ballRadius, _ballRadius * 2, _ballRadius * 2);
                // draw paddle
                g.FillRectangle(Brushes.SteelBlue, _paddlePosition);
                // draw games count
                g.DrawString(string.Format(Shared.GlobalStrings.Games, _games), _font, Brushes.DarkGray, 0, ClientRectangle.Height - 25);
                // draw balls count
                g.DrawString(string.Format(Shared.GlobalStrings.Balls, _balls), _font, Brushes.DarkGray, 0, ClientRectangle.Height - 15);
                // draw score
                string scoreString = string.Format(Shared.GlobalStrings.Score, _score);
                // The score is right-aligned 10 pixels from the edge, and its measured width also
                // positions the speed line below it.
                int width = (int)g.MeasureString(scoreString, _font).Width;
                g.DrawString(scoreString, _font, Brushes.DarkGray, ClientRectangle.Width - width - 10, ClientRectangle.Height - 25);
                // draw speed
                g.DrawString(string.Format(Shared.GlobalStrings.Speed, (int)Math.Abs(_ballDirection.Y)), _font, Brushes.DarkGray, ClientRectangle.Width - width - 10, ClientRectangle.Height - 15);
                // paint
                e.Graphics.DrawImage(_bitmap, 0, 0);
                g.Dispose();
                // Moves the ball in |X| single steps of one pixel on each axis, checking walls,
                // paddle and blocks after every step so no block is jumped over. At speed 6 the
                // ball travels 6 pixels sideways and 6 vertically per frame.
                for (int i = 0; i < Math.Abs(_ballDirection.X); i++)
                {
                    // calculate ball position
                    _ballPosition.X += _ballDirection.X > 0 ? 1 : -1;
                    _ballPosition.Y += _ballDirection.Y > 0 ? 1 : -1;
                    if (_autoPlay)
                    {
                        // Auto-play centres the paddle on the ball plus _autoPlayOffset, clamped
                        // the same way OnMouseMove clamps it.
                        int pos = (int)_ballPosition.X + _autoPlayOffset;
                        if (pos < _paddleWidth / 2)
                            pos = _paddleWidth / 2;
                        if (pos > (Width - (_paddleWidth / 2)))
                            pos = Width - (_paddleWidth / 2);
                        _paddlePosition = new Rectangle(pos - _paddleWidth / 2, _paddleYPos, _paddleWidth, 5);
                    }

                    // check collisions with walls
                    if (_ballPosition.X <= 0)
                    {   // do left hand wall
                        // Pinned to the wall so that the reversed step moves back inside.
                        _ballPosition.X = 0;
                        _ballDirection.X *= -1;
                    }
                    else if (_ballPosition.X >= Width)
                    {   // do right hand wall
                        _ballPosition.X = Width;
                        _ballDirection.X *= -1;
                    }

                    if (_ballPosition.Y <= 0)
                    {   // do top wall
                        _ballPosition.Y = 0;
                        _ballDirection.Y *= -1;
                    }
                    else if ((_ballPosition.Y >= _paddlePosition.Top) && (_ballPosition.Y < _paddlePosition.Bottom)
                             && (_ballPosition.X > _paddlePosition.Left) && (_ballPosition.X < _paddlePosition.Right))
                    {   // do paddle
                        // Counts as a hit when the ball is inside the paddle rectangle. Y always
                        // reverses; X is forced left within 16 px of the left end, forced right
                        // within 16 px of the right end, and kept unchanged in between.
                        _ballDirection.Y *= -1;
                        if ((_ballPosition.X >= _paddlePosition.Left) && (_ballPosition.X <= _paddlePosition.Left + 16))
                        {   // do left edge
                            _ballDirection.X = -Math.Abs(_ballDirection.X);
                        }
                        else if ((_ballPosition.X <= _paddlePosition.Right) && (_ballPosition.X >= _paddlePosition.Right - 16))
                        {   // do right edge
                            _ballDirection.X = Math.Abs(_ballDirection.X);
                        }
                        // Snapping to the paddle top means the next, upward step lands at Top-1
                        // and cannot hit the paddle again.
                        _ballPosition.Y = _paddlePosition.Top;
                        // if it's time to mix things up
                        int rand_num = rand.Next(10);
                        // The draw gives 0-9. A 1 shifts the auto paddle right by 23 px (half of
                        // 50, less 2), a 5 shifts it left by 23, and anything else centres it. A
                        // shift puts the ball 2 px from a paddle end, so unless the wall clamp
                        // moves the paddle, the next return bounces off an edge zone.
                        if (rand_num == 1)
                            _autoPlayOffset = (_paddleWidth / 2) - 2;
                        else if (rand_num == 5)
                            _autoPlayOffset = -((_paddleWidth / 2) - 2);
                        else
                            _autoPlayOffset = 0;
                    }
                    else if (_ballPosition.Y > Height)
                    {   // lost a ball
                        // A ball below the bottom is lost: NewBall serves another, with its
                        // penalty, and the remaining steps of this frame are dropped.
                        NewBall();
                        break;
                    }

                    // check collisions with blocks
                    Point ballPoint = new Point((int)_ballPosition.X, (int)_ballPosition.Y);
                    for (int r = 0; r < _blocks.Count; r++)
                        for (int c = 0; c < _blocks[r].Count; c++)
                        {
                            // Tests the ball's truncated position against every remaining block on
                            // each step.
                            if (_blocks[r][c].Contains(ballPoint))
                            {   // decide which way to bounce
                                // Bounces vertically when the ball is strictly between the block's
                                // inner left and right columns, or on its inner top or bottom
                                // line; only the outer side columns reverse X. For a block with
                                // Left 100 and Right 150, X=120 flips Y and X=100 flips X.
                                if (((_ballPosition.X > _blocks[r][c].Left + 1) && (_ballPosition.X < _blocks[r][c].Right - 1))
                                   || ((_ballPosition.Y == _blocks[r][c].Bottom - 1) || (_ballPosition.Y == _blocks[r][c].Top + 1)))
                                {   // top or bottom, bounce vertically
                                    _ballDirection.Y *= -1;
                                }
                                else
                                    // left or right, bounce horizontally
                                    _ballDirection.X *= -1;

                                // delete block
                                _blocks[r].Remove(_blocks[r][c]);
                                // Each block is worth one point, against 10 points lost per ball
                                // served.
                                _score++;
                                // update picture
                                if (UpdateBricks())
                                {
                                    // Board cleared: rebuild the blocks, serve a fresh ball and
                                    // return at once, skipping the rest of this frame and the
                                    // sleep.
                                    NewGame();
                                    NewBall();
                                    Invalidate();
                                    return;
                                }
                            }
                        }
                }
                // animate
                Invalidate();
                // Invalidate followed by Sleep makes each paint schedule the next, about 20 ms
                // apart plus drawing time; the sleep runs on the UI thread.
                System.Threading.Thread.Sleep(20);
            }
            catch
            {
                // On any failure the default paint runs and an error text is drawn. This path does
                // not call Invalidate, so animation stops until something else repaints.
                base.OnPaint(e);
                e.Graphics.DrawString(Shared.GlobalStrings.Error, Font, Brushes.Black, 10, 10);
            }
        }
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            try
            {
                // Each wheel event changes both axis magnitudes by one, keeping their signs,
                // capped at _maxBallSpeed (25). Slowing is refused once |X| is 1, so the wheel
                // cannot reach zero. Example: (-6, 6) with the wheel rolled up becomes (-7, 7).
                int val = e.Delta > 0 ? 1 : -1;
                if (Math.Abs(_ballDirection.X) > 1 || val > 0)
                {
                    if (_ballDirection.X > 0)
                    {
                        _ballDirection.X += val;
                        if (_ballDirection.X > _maxBallSpeed)
                            _ballDirection.X = _maxBallSpeed;
                    }
                    else
                    {
                        _ballDirection.X -= val;
                        if (_ballDirection.X < -_maxBallSpeed)
                            _ballDirection.X = -_maxBallSpeed;
                    }
                    if (_ballDirection.Y > 0)
                    {
                        _ballDirection.Y += val;
                        if (_ballDirection.Y > _maxBallSpeed)
                            _ballDirection.Y = _maxBallSpeed;
                    }
                    else
                    {
                        _ballDirection.Y -= val;
                        if (_ballDirection.Y < -_maxBallSpeed)
                            _ballDirection.Y = -_maxBallSpeed;
                    }
                    // New balls start at the speed chosen here.
                    _baseSpeed = (int)Math.Abs(_ballDirection.X);
                }
            }
            catch
            {
            }
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // The cursor leaving hands the paddle to the auto-player; OnMouseEnter takes it back.
            _autoPlay = true;
        }
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            _autoPlay = false;
        }
        private void NewBall()
        {
            try
            {
                // calculate ball start position
                _ballPosition = new PointF(_rand.Next(Width), _rand.Next(Height / 4) + (Height / 4));
                // The start point is random across the width and between Height/4 and just under
                // Height/2. The ball always heads down, going left or right at random.
                _ballDirection = new PointF(_baseSpeed, _baseSpeed);
                if (_rand.Next(2) == 1)
                    _ballDirection.X *= -1;
                // Every serve, including the first one and the one after a cleared board, counts a
                // ball and costs 10 points, floored at zero: a score of 7 becomes 0.
                _balls++;
                // penalty
                _score -= 10;
                if (_score < 0)
                    _score = 0;
            }
            catch
            {
            }
        } // NewBall()
        /// <summary>
        /// Replaces the block lists with six full rows, increments the game count and redraws the
        /// brick bitmap.
        /// </summary>
        private void NewGame()
        {
            try
            {
                // calculate bricks
                _blocks = new List<List<Rectangle>>();
                _blocks.Add(new List<Rectangle>());
                _blocks.Add(new List<Rectangle>());
                _blocks.Add(new List<Rectangle>());
                _blocks.Add(new List<Rectangle>());
                _blocks.Add(new List<Rectangle>());
                _blocks.Add(new List<Rectangle>());
                _blocksPerRow = this.Width / _blockWidth;
                // Shrinks _blockWidth one pixel at a time until whole blocks cover the width to
                // within 2 px. For Width 490, 50 gives 9 blocks (450, 40 short) and 49 gives 10
                // blocks (490), so 49 is kept.
                while (Math.Abs((_blocksPerRow * _blockWidth) - Width) > 2)
                {
                    _blockWidth--;
                    _blocksPerRow = this.Width / _blockWidth;
                }
                for (int r = 0; r < _blocks.Count; r++)
                    for (int c = 0; c < _blocksPerRow; c++)
                    {
                        // Rows are stacked downward from y=20, 10 px each, with row 0 on top.
                        _blocks[r].Add(new Rectangle(c * _blockWidth, (r * _blockHeight) + 20, _blockWidth, _blockHeight));
                    }
                _games++;
                UpdateBricks();
            }
            catch
            {
            }
        } // NewGame()
    }
}
