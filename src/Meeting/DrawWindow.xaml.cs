/*
 * Lays a transparent whiteboard over the video window and keeps it aligned with that window,
 * applying move, size, minimize, maximize, restore and close events that arrive through the
 * registered SDL callback. Local drawing is built by hand from mouse input: MouseDown picks the
 * command from the checked tool and seeds PtsList, MouseMove replaces the gesture's stroke with a
 * redrawn one or erases under the pointer, and MouseUp sends the command and its points to the
 * group. updateDrawWindow replays other participants' commands onto the same StrokeCollection.
 * Every stroke is tagged with its author's id under attachGuid. Undo and clear use that tag to
 * touch only the author's strokes, except a clear from the host number, which removes every
 * stroke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Interop;

using EvsaNia.Messages;

using System.Windows.Controls.Primitives;
using EvsaNia.Widgets;
using System.Drawing;
using EvsaNia.Utils;
using EvsaNia.Call;
using Point = System.Windows.Point;

namespace EvsaNia.Meeting {
    public partial class DrawWindow : Window {
        /// <summary>
        /// Matches the signature of MeetingAPI.sendGraffitiCommand so that sendMessage can start
        /// the send with BeginInvoke.
        /// </summary>
        public delegate void SendMessageToGroupHandler(String message);

        /// <summary>
        /// InkStrokes is the canvas's own StrokeCollection, so every add, remove or erase made
        /// through it changes what the canvas shows.
        /// </summary>
        private DrawViewModel drawViewModel;
        /// <summary>
        /// Holds the points of the gesture in progress. The first point is the press point, and for
        /// rectangle and ellipse the last point is the current corner. The list is cleared on each
        /// press and after each send.
        /// </summary>
        List<Point> PtsList = new List<Point>();

        //use this guid to add propertydata to the stroke
        Guid attachGuid = Guid.NewGuid();

        //jsonmessge ~ command message
        private string mCommand;
        //jsonmessage ~ group uuid message

        private string mGroupUUID;

        /// <summary>
        /// Written onto every local stroke as its author tag. It is compared with stroke tags for
        /// undo and clear, sent as the message sender, and used to drop this user's own messages
        /// when they come back.
        /// </summary>
        private string mUserId;

        /// <summary>
        /// Kept in a field so the delegate stays referenced by the window after it is handed to
        /// set_sdl_win_event_callback.
        /// </summary>
        private SipSdlCallback sdl_event_cb_t;

        /// <summary>
        /// Compared with the local id and incoming ids. A clear from this number removes every
        /// stroke; a clear from anyone else removes only that author's strokes.
        /// </summary>
        private string mhostNumber;

        //SDL
        private const int SDL_WINDOWEVENT_MOVED = 4;
        private const int SDL_WINDOWEVENT_SIZE_CHANGED = 6;
        private const int SDL_WINDOWEVENT_MINIMIZED = 7;
        private const int SDL_WINDOWEVENT_MAXIMIZED = 8;
        private const int SDL_WINDOWEVENT_RESTORED  = 9;
        private const int SDL_WINDOWEVENT_CLOSE = 14;

        /// <summary>
        /// Places the window over the video and prepares the canvas before it is shown; the SDL
        /// callback is registered later, on Loaded.
        /// </summary>
        public DrawWindow(string groupUUID, string userId, string hostNumber) {
            InitializeComponent();
            mGroupUUID = groupUUID;
            mUserId = userId;

            mhostNumber = hostNumber;
            initView();
            initInkCanvas();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            sdl_event_cb_t = sip_sdl_callback;
            PJSIPFunc.set_sdl_win_event_callback(sdl_event_cb_t);
        }

        /// <summary>
        /// Routes window events from the video window by type. For a move, data1 and data2 are the
        /// position; for a resize they are the size, in device pixels. Both are ignored for the
        /// other types, and unknown types are dropped.
        /// </summary>
        private void sip_sdl_callback(int type, int data1, int data2)
        {
            if (type == SDL_WINDOWEVENT_MOVED) {
                MoveHandler(data1, data2);
            } else if (type == SDL_WINDOWEVENT_SIZE_CHANGED) {
                SizeHandler(data1, data2);
            } else if (type == SDL_WINDOWEVENT_MINIMIZED) {
                MinimizedHandler();
            } else if (type == SDL_WINDOWEVENT_MAXIMIZED) {
                MaximizedHandler();
            } else if (type == SDL_WINDOWEVENT_RESTORED) {
                // A restored video window puts the overlay back to the Normal state.
                QueryOpenHandler();
            } else if(type == SDL_WINDOWEVENT_CLOSE) {
                CloseHandler();
            }
        }

        /// <summary>
        /// Making the video window the Win32 owner keeps this overlay above it and lets it minimize
        /// along with it.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            //set owner window
            var interopHelper = new WindowInteropHelper(this) { Owner = PJSIPFunc.get_video_windows_hwnd() };
        }

        /// <summary>
        /// Copies the video window's client rectangle into this window, converting device pixels to
        /// WPF units by dividing by DPI/96. At 144 DPI the factor is 1.5, so a client left of 300
        /// px becomes Left 200.
        /// </summary>
        public void setWinPosition() {
            Graphics gWin = Graphics.FromHwnd(IntPtr.Zero);
            float factorx = gWin.DpiX / 96;
            float factory = gWin.DpiY / 96;
            gWin.Dispose();
            IntPtr sipWin = PJSIPFunc.get_video_windows_hwnd();
            // When there is no video window handle, the position and size stay as they are.
            if (sipWin != IntPtr.Zero) {
                User32.WINDOWINFO info = new User32.WINDOWINFO();
                User32.GetWindowInfo(sipWin, ref info);
                Left = info.rcClient.left / factorx;
                Top = info.rcClient.top / factory;
                Width = (info.rcClient.right - info.rcClient.left) / factorx;
                Height = (info.rcClient.bottom - info.rcClient.top) / factory;
            }
        }

        /// <summary>
        /// The DPI factor is read on the calling thread, but Left and Top are set on the dispatcher
        /// because the window's properties belong to the UI thread.
        /// </summary>
        private void MoveHandler(int x, int y)
        {
            Graphics gWin = Graphics.FromHwnd(IntPtr.Zero);
            float factorx = gWin.DpiX / 96;
            float factory = gWin.DpiY / 96;
            gWin.Dispose();
            this.Dispatcher.BeginInvoke(new Action(() => {
                Left = x / factorx;
                Top = y / factory;
            }));
        }

        /// <summary>
        /// Converts the video window's new size in device pixels to WPF units in the same way as
        /// MoveHandler.
        /// </summary>
        private void SizeHandler(int w, int h)
        {
            Graphics gWin = Graphics.FromHwnd(IntPtr.Zero);
            float factorx = gWin.DpiX / 96;
            float factory = gWin.DpiY / 96;
            gWin.Dispose();
            this.Dispatcher.BeginInvoke(new Action(() => {
                Width = w / factorx;
                Height = h / factory;
            }));
        }

        private void MinimizedHandler() {
            this.Dispatcher.BeginInvoke(new Action(() => {
                this.WindowState = WindowState.Minimized;
            }));
        }

        private void MaximizedHandler() {
            this.Dispatcher.BeginInvoke(new Action(() => {
                this.WindowState = WindowState.Maximized;
            }));
        }

        private void QueryOpenHandler() {
            this.Dispatcher.BeginInvoke(new Action(()=> {
                this.WindowState = WindowState.Normal;
            }));
        }

        /// <summary>
        /// Invoke, unlike the other handlers, makes the caller wait until the window has closed.
        /// </summary>
        private void CloseHandler() {
            this.Dispatcher.Invoke(new Action(()=> {
                Close();
            }));
        }

        /// <summary>
        /// Sets an icon for each tool button through a ButtonView DataContext and aligns the window
        /// with the video.
        /// </summary>
        private void initView()
        {
            setWinPosition();
            BitmapImage penbImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/ic_pen.png", UriKind.Absolute));
            PenRadioButton.DataContext = new ButtonView(penbImage);

            BitmapImage sqareImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/ic_btn_square.png", UriKind.Absolute));
            SquareRadioButton.DataContext = new ButtonView(sqareImage);

            BitmapImage circleImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/ic_btn_circle.png", UriKind.Absolute));
            CircleRadioButton.DataContext = new ButtonView(circleImage);

            BitmapImage eraserImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/ic_btn_ereaser.png", UriKind.Absolute));
            EarserRadioButton.DataContext = new ButtonView(eraserImage);

            BitmapImage undoImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/ic_undo_paint_nor.png", UriKind.Absolute));
            UndoButton.DataContext = new ButtonView(undoImage);

            BitmapImage deleteImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/ic_delete_paint_nor.png", UriKind.Absolute));
            ClearButton.DataContext = new ButtonView(deleteImage);

            BitmapImage hideImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/ic_btn_hide.png", UriKind.Absolute));
            HideButton.DataContext = new ButtonView(hideImage);
            // The pen is checked by default, so the first press without a tool choice produces a
            // path command.
            PenRadioButton.IsChecked = true;
        }

        /// <summary>
        /// Sets a red 2x2 rectangular tip that ignores pressure. Every stroke built later clones
        /// these DefaultDrawingAttributes, so changing them here changes all new strokes.
        /// </summary>
        private void initInkCanvas()
        {
            DrawingAttributes inkAttribute = new DrawingAttributes()
            {
                Color = Colors.Red,
                FitToCurve = false,
                Height = 2,
                Width = 2,
                StylusTip = StylusTip.Rectangle,
                IgnorePressure = true,
                IsHighlighter = false
            };
            drawInkCanvas.DefaultDrawingAttributes = inkAttribute;
            // With EditingMode None the InkCanvas collects no ink itself; all strokes come from
            // the mouse handlers and updateDrawWindow.
            drawInkCanvas.EditingMode = InkCanvasEditingMode.None;
            drawInkCanvas.UseCustomCursor = true;
            drawInkCanvas.Cursor = Cursors.Arrow;
            drawInkCanvas.MoveEnabled = false;
            drawInkCanvas.ResizeEnabled = false;
            drawInkCanvas.EraserShape = new RectangleStylusShape(5d, 5d);

            // Shares the canvas's StrokeCollection instead of creating a new one, which keeps the
            // view model and the canvas in step.
            drawViewModel = new DrawViewModel() { 
                InkStrokes = drawInkCanvas.Strokes
            };
            this.DataContext = drawViewModel;
        }

        /// <summary>
        /// Handles undo, clear and hide. Undo and clear change the local strokes first, then
        /// broadcast the command with no points so that peers apply the same rule to this user's
        /// strokes.
        /// </summary>
        private void ButtonHandle_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            String tag = button.Tag.ToString();

            if (tag.Equals("undo")) {
                mCommand = JsonMessageUtils.JSON_COMMAND_UNDO;
                // Walks from the newest stroke back and removes only the first one tagged with
                // mUserId, so each undo takes back one of this user's strokes even when others
                // drew after it.
                for (int i = drawViewModel.InkStrokes.Count - 1; i >= 0; i--) {
                    Stroke mstroke = drawViewModel.InkStrokes[i];
                    if (mstroke.GetPropertyData(attachGuid).ToString() == mUserId) {
                        drawViewModel.InkStrokes.RemoveAt(i);
                        break;
                    }
                }

                sendMessage(mCommand, new List<Point>());
            } else if (tag.Equals("clear")) {
                mCommand = JsonMessageUtils.JSON_COMMAND_CLEAR;
                // The host clears the whole board; any other user removes only the strokes tagged
                // with their own id.
                if (mhostNumber == mUserId)
                {
                    drawViewModel.InkStrokes.Clear();
                }
                else
                {
                    // Iterates backwards so that RemoveAt does not shift strokes still to be
                    // checked.
                    for(int i = drawViewModel.InkStrokes.Count - 1; i >= 0; i--)
                    {
                        Stroke mstroke = drawViewModel.InkStrokes[i];
                        if (mstroke.GetPropertyData(attachGuid).ToString() == mUserId)
                        {
                            drawViewModel.InkStrokes.RemoveAt(i);
                        }
                    }
                }
                sendMessage(mCommand, new List<Point>());
            } else if (tag.Equals("hide")) {
                // Only hides the window, so the strokes and the registered callback stay in place
                // for when it is shown again.
                this.Hide();
            }
        }

        /// <summary>
        /// Starts a gesture: clears PtsList, records the press point as inkSPt and sets mCommand
        /// from the checked tool.
        /// </summary>
        private void drawInkCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                PtsList.Clear();
                inkSPt = e.GetPosition(drawInkCanvas);
                PtsList.Add(inkSPt);

                if (PenRadioButton.IsChecked == true)
                {
                    mCommand = JsonMessageUtils.JSON_COMMAND_PATH;
                }
                else if (SquareRadioButton.IsChecked == true)
                {
                    mCommand = JsonMessageUtils.JSON_COMMAND_RECT;
                }
                else if (CircleRadioButton.IsChecked == true)
                {
                    mCommand = JsonMessageUtils.JSON_COMMAND_ARC;
                }

                // The eraser sets its own command and adds no stroke; every other tool adds a
                // one-point stroke that MouseMove replaces as the pointer moves.
                if (EarserRadioButton.IsChecked == true)
                {
                    mCommand = JsonMessageUtils.JSON_CAMMAND_ERASER;
                }
                else
                {
                    StylusPointCollection spts = new StylusPointCollection(PtsList);
                    Stroke newlines = new Stroke(spts) { DrawingAttributes = this.drawInkCanvas.DefaultDrawingAttributes };
                    newlines.AddPropertyData(attachGuid, mUserId);
                    drawViewModel.InkStrokes.Add(newlines);
                    currentStroke = newlines;
                }
            }
        }

        /// <summary>
        /// Ends a gesture by sending the command with every point still in PtsList. For the eraser,
        /// these are only the points left after the last batch sent from MouseMove.
        /// </summary>
        private void drawInkCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Released)
            {
                sendMessage(mCommand, PtsList);
                PtsList.Clear();
            }
        }

        /// <summary>
        /// Builds a group conference graffiti message and sends it to mGroupUUID. Each call gets a
        /// fresh message uuid.
        /// </summary>
        private void sendMessage(string type, List<Point> sendptsList)
        {
            // Checks mCommand rather than type, so nothing is sent before any tool has set a
            // command.
            if (String.IsNullOrEmpty(mCommand)) return;
            // The window's current Width and Height are passed with the points, as they are when
            // incoming content is read.
            string msgContent = JsonMessageUtils.createMessageJsonFromPointsList(type, this.Width, this.Height, sendptsList);
            string uuid = Guid.NewGuid().ToString();
            MessageJSONBean mJsonBean = new MessageJSONBean();
            mJsonBean.is_group_chat = true;
            mJsonBean.msg_type = MessageType.MSG_TYPE_GRAFFITI;
            mJsonBean.msg_content = msgContent;
            mJsonBean.is_group_conference = true;
            mJsonBean.to_group_uuid = mGroupUUID;
            mJsonBean.file_name = "";
            mJsonBean.from_user_id = mUserId;
            mJsonBean.create_time = MessageUtils.getNetDatetime();
            mJsonBean.to_user_id = mGroupUUID;
            mJsonBean.type = MessageType.MSG_TYPE_GROUP;
            mJsonBean.to_user_id = mGroupUUID;
            string msgStr = MessageJSONUtils.createWebSocketMessageJSON(uuid, mJsonBean);
            // BeginInvoke on the delegate runs the send on a thread-pool thread, so the UI does
            // not wait for it.
            SendMessageToGroupHandler handler = new SendMessageToGroupHandler(MeetingAPI.sendGraffitiCommand);
            handler.BeginInvoke(msgStr, null, null);
        }

        /// <summary>
        /// Returns points on the ellipse inscribed in the box from st to ed: the center is the
        /// midpoint and the semi-axes are half the spans. For st (0,0) and ed (100,50), the center
        /// is (50,25), a=50, b=25, and phi=0 gives (100,25). A negative span only reverses the
        /// direction of travel.
        /// </summary>
        private List<Point> GenerateEclipseGeometry(Point st, Point ed)
        {
            var a = 0.5 * (ed.X - st.X);
            var b = 0.5 * (ed.Y - st.Y);
            List<Point> pts = new List<Point>();
            // A step of 0.01 radians from 0 up to 2π yields about 629 points per ellipse.
            for (var phi = 0.0; phi <= 2* Math.PI; phi += 0.01)
            {
                pts.Add(new Point()
                {
                    X = 0.5*(st.X+ ed.X) + a* Math.Cos(phi),
                    Y = 0.5 * (st.Y+ ed.Y) + b * Math.Sin(phi)
                });
            }
            return pts;
        }

        /// <summary>
        /// Holds the press point for rectangles and ellipses, and the previous pointer position for
        /// the eraser.
        /// </summary>
        Point inkSPt;
        Stroke currentStroke;
        /// <summary>
        /// While the left button is held, redraws the current shape from the latest position and
        /// appends that position to PtsList. The eraser instead removes ink under the pointer and
        /// sends points in batches.
        /// </summary>
        private void drawInkCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (PenRadioButton.IsChecked == true)
                {
                    Point scentPt = e.GetPosition(drawInkCanvas);
                    PtsList.Add(scentPt);

                    StylusPointCollection spts = new StylusPointCollection(PtsList);
                    Stroke newlines = new Stroke(spts) { DrawingAttributes = drawInkCanvas.DefaultDrawingAttributes.Clone() };
                    newlines.AddPropertyData(attachGuid, mUserId);

                    // MouseDown left one point in PtsList and a placeholder stroke, so
                    // the count is at least 2 here and that placeholder is replaced rather than
                    // stacked. If the press began elsewhere, PtsList starts empty and the first
                    // move only adds a stroke.
                    if (PtsList.Count > 1 && drawViewModel.InkStrokes.Contains(currentStroke)) drawViewModel.InkStrokes.Remove(currentStroke);
                    drawViewModel.InkStrokes.Add(newlines);
                    currentStroke = newlines;
                }
                else if (SquareRadioButton.IsChecked == true)
                {
                    Point scentPt = e.GetPosition(drawInkCanvas);
                    PtsList.Add(scentPt);

                    // The outline is closed by repeating the start point. From (10,20) to (50,60)
                    // it goes (10,20), (10,60), (50,60), (50,20), (10,20).
                    List<Point> ptl = new List<Point>()
                    {
                        new Point(inkSPt.X, inkSPt.Y),
                        new Point(inkSPt.X, scentPt.Y),
                        new Point(scentPt.X, scentPt.Y),
                        new Point(scentPt.X, inkSPt.Y),
                        new Point(inkSPt.X, inkSPt.Y)
                    };

                    StylusPointCollection spts = new StylusPointCollection(ptl);
                    Stroke newlines = new Stroke(spts) { DrawingAttributes = drawInkCanvas.DefaultDrawingAttributes.Clone() };
                    newlines.AddPropertyData(attachGuid, mUserId);

                    if (PtsList.Count > 1 && drawViewModel.InkStrokes.Contains(currentStroke)) drawViewModel.InkStrokes.Remove(currentStroke);
                    drawViewModel.InkStrokes.Add(newlines);
                    currentStroke = newlines;
                }
                else if (CircleRadioButton.IsChecked == true)
                {
                    Point scentPt = e.GetPosition(drawInkCanvas);
                    PtsList.Add(scentPt);
                    // Like the rectangle, only the press point and the current point shape the
                    // ellipse; the rest of PtsList is still sent, and receivers use its first and
                    // last points.
                    List<Point> spList = GenerateEclipseGeometry(inkSPt, scentPt);
                    StylusPointCollection spts = new StylusPointCollection(spList);
                    Stroke newlines = new Stroke(spts) { DrawingAttributes = drawInkCanvas.DefaultDrawingAttributes.Clone() };
                    newlines.AddPropertyData(attachGuid, mUserId);

                    if (PtsList.Count > 1 && drawViewModel.InkStrokes.Contains(currentStroke)) drawViewModel.InkStrokes.Remove(currentStroke);
                    drawViewModel.InkStrokes.Add(newlines);
                    currentStroke = newlines;
                }
                else if (EarserRadioButton.IsChecked == true)
                {
                    Point scentPt = e.GetPosition(drawInkCanvas);
                    PtsList.Add(scentPt);

                    // Erases a 5x5 area whose top-left corner is the previous pointer position,
                    // then moves that position on to the current one.
                    Rect eraseArea = new Rect()
                    {
                        X = inkSPt.X,
                        Y = inkSPt.Y,
                        Width = 5,
                        Height = 5
                    };
                    drawViewModel.InkStrokes.Erase(eraseArea);

                    // Once more than 60 points have gathered, they are sent and the list is
                    // cleared, so erasing reaches peers during long drags; MouseUp sends the rest.
                    if (PtsList.Count > 60)
                    {
                        sendMessage(mCommand, PtsList);
                        PtsList.Clear();
                    }
                    inkSPt = scentPt;
                }
            }
        }

        /// <summary>
        /// Applies another participant's command. Clear and undo follow the same host and author
        /// rules as the local buttons, and shapes are rebuilt from the received points and tagged
        /// with the sender's id.
        /// </summary>
        public void updateDrawWindow(string fromUserId, string msg_content)
        {
            // Messages from this user are ignored, since their effect was already applied locally
            // when they were sent.
            if (fromUserId == mUserId) return;

            GraffitiBean graffitiBean = JsonMessageUtils.readMessageJsonFromMsgContent(msg_content, this.Width, this.Height);
            if (graffitiBean == null) return;

            if (graffitiBean.command == JsonMessageUtils.JSON_COMMAND_CLEAR)
            {
                if(fromUserId== mhostNumber)
                {
                    drawViewModel.InkStrokes.Clear();
                }else
                {
                    for (int i = drawViewModel.InkStrokes.Count - 1; i >= 0; i--)
                    {
                        Stroke mstroke = drawViewModel.InkStrokes[i];
                        if (mstroke.GetPropertyData(attachGuid).ToString() == fromUserId)
                        {
                            drawViewModel.InkStrokes.RemoveAt(i);
                        }
                    }
                }
            }

            if (graffitiBean.command == JsonMessageUtils.JSON_COMMAND_UNDO)
            {
                for (int i = drawViewModel.InkStrokes.Count - 1; i >= 0; i--)
                {
                    Stroke mstroke = drawViewModel.InkStrokes[i];
                    if (mstroke.GetPropertyData(attachGuid).ToString() == fromUserId)
                    {
                        drawViewModel.InkStrokes.RemoveAt(i);
                        break;
                    }
                }
            }

            // Clear and undo carry no points and end here; drawing and erasing need at least one
            // point.
            if (graffitiBean.PointsCollection == null || graffitiBean.PointsCollection.Count == 0) return;

            if (graffitiBean.command == JsonMessageUtils.JSON_COMMAND_PATH)
            {
                StylusPointCollection spts = new StylusPointCollection(graffitiBean.PointsCollection);
                Stroke newlines = new Stroke(spts) { DrawingAttributes = this.drawInkCanvas.DefaultDrawingAttributes.Clone() };
                newlines.AddPropertyData(attachGuid, fromUserId);
                drawViewModel.InkStrokes.Add(newlines);
            }

            if(graffitiBean.command == JsonMessageUtils.JSON_CAMMAND_ERASER)
            {
                // Erases along the whole received path with the same 5x5 rectangle used locally.
                drawViewModel.InkStrokes.Erase(graffitiBean.PointsCollection,new RectangleStylusShape(5, 5));
            }

            if (graffitiBean.command == JsonMessageUtils.JSON_COMMAND_RECT)
            {
                // Only the first and last received points define the rectangle, matching how
                // MouseMove drew it on the sender's side.
                Point st = graffitiBean.PointsCollection[0];
                Point ed = graffitiBean.PointsCollection[graffitiBean.PointsCollection.Count - 1];
                List<Point> ptl = new List<Point>()
                    {
                        new Point(st.X, st.Y),
                        new Point(st.X, ed.Y),
                        new Point(ed.X, ed.Y),
                        new Point(ed.X, st.Y),
                        new Point(st.X, st.Y)
                    };
                StylusPointCollection spts = new StylusPointCollection(ptl);
                Stroke newlines = new Stroke(spts) { DrawingAttributes = this.drawInkCanvas.DefaultDrawingAttributes.Clone() };
                newlines.AddPropertyData(attachGuid, fromUserId);
                drawViewModel.InkStrokes.Add(newlines);
            }

            if (graffitiBean.command == JsonMessageUtils.JSON_COMMAND_ARC)
            {
                Point st = graffitiBean.PointsCollection[0];
                Point ed = graffitiBean.PointsCollection[graffitiBean.PointsCollection.Count - 1];
                List<Point> spList = GenerateEclipseGeometry(st, ed);
                StylusPointCollection spts = new StylusPointCollection(spList);
                Stroke newlines = new Stroke(spts) { DrawingAttributes = this.drawInkCanvas.DefaultDrawingAttributes.Clone() };
                newlines.AddPropertyData(attachGuid, fromUserId);
                drawViewModel.InkStrokes.Add(newlines);
            }
        }


        private void Window_Closed(object sender, EventArgs e) {
            PJSIPFunc.set_sdl_win_event_callback(null);
        }
    }

    /// <summary>
    /// Exposes the stroke collection for binding and raises PropertyChanged when it is replaced;
    /// changes inside the collection raise no event here.
    /// </summary>
    class DrawViewModel : INotifyPropertyChanged
    {
        private StrokeCollection _InkStrokes;
        public StrokeCollection InkStrokes
        {
            get { return _InkStrokes; }
            set
            {
                _InkStrokes = value;
                NotifyPropertyChange("InkStrokes");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void NotifyPropertyChange(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
