/*
 * Loads aircraft formations from SVG, TXT or OBJ files through FlyBase and keeps them in a list.
 * The user picks a start and an end formation to check for risky pairs, to separate into layers or
 * to plan a bypass, and every result goes to the log box. The list and the two ComboBoxes are
 * filled together, so a box's SelectedIndex is also an index into the list, and each action first
 * calls getStartEnd to turn the two selections into arrays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using FlightRoute;

namespace FlyExe
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        // Every loaded formation, in the order of the start and end ComboBox items.
        List<Vector3[]> formations = new List<Vector3[]>();

        public MainWindow()
        {
            InitializeComponent();
        }

        void log(String str)
        {
            // Each message ends its own line, and scrolling after it keeps the latest message in
            // view.
            logBox.AppendText(str + Environment.NewLine);
            logBox.ScrollToEnd();
        }

        void logPos(Vector3[] pos)
        {
            // Prints one line per aircraft as its index and then x, y, z, so the numbers match the
            // indices shown in risky pairs.
            for (int i = 0; i < pos.Length; i++)
                log(String.Format("{0}: {1}, {2}, {3}", i, pos[i].x, pos[i].y, pos[i].z));
        }

        void addFormation(String name, Vector3[] pos)
        {
            // The list and both boxes must grow in step, or SelectedIndex would pick the wrong
            // formation from the list.
            formations.Add(pos);
            startBox.Items.Add(name);
            endBox.Items.Add(name);
            log(String.Format("Loaded {0}: {1} aircraft", name, pos.Length));
        }

        private void openClick(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "SVG formation (*.svg)|*.svg|SVG light points (*.svg)|*.svg|TXT show (*.txt)|*.txt|OBJ model (*.obj)|*.obj";
            if (dialog.ShowDialog(this) != true)
                return;
            String path = dialog.FileName;
            String name = Path.GetFileName(path);
            // FilterIndex counts from 1 in the order of the Filter string, and the first two
            // filters both match *.svg, so only the chosen filter decides which SVG reader runs.
            switch (dialog.FilterIndex)
            {
                case 1:
                    addFormation(name, FlyBase.svgToPos(path));
                    break;
                case 2:
                    addFormation(name, FlyBase.svgToPosForLight(path));
                    break;
                case 3:
                    String[] names;
                    // A TXT file may hold several formations, and each is added under its own
                    // entry in names, matched to list by index.
                    List<Vector3[]> list = FlyBase.txtToPos(path, out names);
                    for (int i = 0; i < list.Count; i++)
                        addFormation(names[i], list[i]);
                    break;
                case 4:
                    addFormation(name, FlyBase.objToPos(path));
                    break;
            }
        }

        /// <summary>
        /// FlyBase indexes the end formation with the start's indices, so both must be chosen and
        /// have the same number of aircraft.
        /// </summary>
        Boolean getStartEnd(out Vector3[] start, out Vector3[] end)
        {
            start = null;
            end = null;
            if (startBox.SelectedIndex < 0 || endBox.SelectedIndex < 0)
            {
                log("Choose a start and an end formation.");
                return false;
            }
            start = formations[startBox.SelectedIndex];
            end = formations[endBox.SelectedIndex];
            if (start.Length != end.Length)
            {
                log(String.Format("The start has {0} aircraft and the end {1}: they must be the same.", start.Length, end.Length));
                return false;
            }
            return true;
        }

        private void checkClick(object sender, RoutedEventArgs e)
        {
            Vector3[] start, end;
            if (!getStartEnd(out start, out end))
                return;
            List<int[]> risk = FlyBase.airImitation(start, end);
            // Each pair holds the indices of two aircraft whose moves from start to end were
            // flagged.
            foreach (int[] pair in risk)
                log(String.Format("{0} - {1}", pair[0], pair[1]));
            log(risk.Count == 0 ? "No risky pair." : String.Format("{0} risky pairs.", risk.Count));
        }

        private void layerClick(object sender, RoutedEventArgs e)
        {
            Vector3[] start, end;
            if (!getStartEnd(out start, out end))
                return;
            FlyBase.collisionLayer(start, end);//就地修改已载入的队形
            // The arrays in formations are changed in place, so later checks and bypasses on these
            // items use the layered positions.
            log("Layered start:");
            logPos(start);
            log("Layered end:");
            logPos(end);
        }

        private void bypassClick(object sender, RoutedEventArgs e)
        {
            Vector3[] start, end;
            if (!getStartEnd(out start, out end))
                return;
            Boolean isSuccess;
            // log is passed as a delegate so FlyBase's progress messages reach the same box, and
            // each point set in res is printed in order, numbered from 1.
            List<Vector3[]> res = FlyBase.exeABypassB(start, end, out isSuccess, log);
            log("isSuccess: " + isSuccess);
            for (int i = 0; i < res.Count; i++)
            {
                log(String.Format("Points {0}:", i + 1));
                logPos(res[i]);
            }
        }
    }
}
