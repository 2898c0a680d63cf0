using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json.Linq;
using QuariRix.WEBAPIMETHOD;
using Android.Media;
using Android.Graphics;


namespace QuariRix
{
    [Activity(Label = "IxdeTra")]
    public class VideosEvt : Fragment
    {
        List<string> VideoList = new List<string>();
        /// <summary>
        /// Counts the videos added. Each video adds three table rows, so this is not the table's
        /// child count.
        /// </summary>
        int iRowCount;
        LinearLayout lytDiseaseName;
        string CropId, CropName, DiseaseName;
        TableLayout tblVideoList;

        KisanappWebMethod webConnetor;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override async void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {           
            View view = inflater.Inflate(Resource.Layout.TabEvents, container, false);
            webConnetor = new KisanappWebMethod();
            tblVideoList = view.FindViewById<TableLayout>(Resource.Id.tblDisListView);

            ProgressDialog progressDialog = ProgressDialog.Show(this.Activity, "", "Getting video list...", true);
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            // The new thread only posts work back to the UI thread. The fetch itself runs on a
            // pool thread through Task.Run, and BindVideoList runs on the UI thread because it
            // creates and adds views.
            new System.Threading.Thread(new System.Threading.ThreadStart(delegate
            {
                this.Activity.RunOnUiThread(async () =>
                {
                    await Task.Run(() => GetVideoList());
                    await BindVideoList();
                    await Task.Delay(100);
                    progressDialog.Dismiss();
                });
            })).Start();

            return view;
        }
       
        /// <summary>
        /// Builds three table rows per entry: a clickable row with the thumbnail, a row with the
        /// bold heading, and a 1-pixel-high divider.
        /// </summary>
        public async Task BindVideoList()
        {
            try
            {
                for (int i = 0; i < VideoList.Count; i++)
                {
                    string videoEntry = VideoList[i];
                    string[] Heading_URL = videoEntry.Split('\u001f');
                    // An entry needs both heading and URL parts; a split that yields only one part
                    // adds no rows.
                    if (Heading_URL.Count() > 1)
                    {
                        TableRow tr = new TableRow(this.Activity);
                        tr.LayoutParameters = new TableRow.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent, 1f);
                        tr.SetPadding(10, 10, 640, 4);

                        //Image
                        ImageView img = new ImageView(this.Activity);

                        try
                        {
                            // Takes the last path segment before any query as the video id. For a
                            // URL whose path ends in /ID?x=1, the text after the scheme's first
                            // slash is cut at the last '?' and then at its last slash, and the
                            // leading slash is removed, giving ID.
                            string sampleUrl = Heading_URL[1];
                            int pTFrom = sampleUrl.IndexOf("/") + "/".Length;
                            int pTo = sampleUrl.LastIndexOf("?");
                            if (pTo < 0)
                            {
                                pTo = sampleUrl.Length;
                            }
                            string thumbnail = sampleUrl.Substring(pTFrom, pTo - pTFrom);
                            int lastSlash = thumbnail.LastIndexOf("/");
                            // A slash at index 0 already leads the text, so no cut is needed
                            // before that first character is dropped.
                            if (lastSlash > 0)
                            {
                                thumbnail = thumbnail.Substring(thumbnail.LastIndexOf("/"));
                            }
                            thumbnail = thumbnail.Remove(0, 1);
                            // Default-size still image for that id from the public video thumbnail
                            // host.
                            string resultThumbnail = "https://img.youtube.com/vi/" + thumbnail + "/default.jpg";

                            // The download runs off the UI thread, and the bitmap is applied after
                            // the await, back on the UI thread.
                            Bitmap imageBitmap = await Task.Run(() => GetImageBitmapFromUrl(resultThumbnail));

                            img.SetImageBitmap(imageBitmap);
                        }
                        catch (System.Exception ex)
                        {
                            // Any failure in id extraction or download falls back to a fixed
                            // generic image.
                            try
                            {
                                Bitmap imageBitmap = await Task.Run(() => GetImageBitmapFromUrl("http://media.example/images/video_new.jpg"));
                                img.SetImageBitmap(imageBitmap);
                            }
                            catch (System.Exception)
                            {
                                // Without the fallback image too, the row still shows, with no picture.
                            }
                        }                     

                        img.LayoutParameters = new TableRow.LayoutParams(250, 250, 1f);
                        tr.AddView(img);                        

                        //Link
                        string TagURL = Heading_URL[1] + "#" + Heading_URL[0];
                        // The tag carries the URL and heading to the click handler. tr_Click reads
                        // the URL before the first '#' and the heading after it, so the split
                        // matches only when the URL has no '#'.
                        tr.Tag = TagURL;
                        tr.Click += tr_Click;
                        tblVideoList.AddView(tr, new TableRow.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent, 1f));

                        //Heading                        
                        TableRow tr1s = new TableRow(this.Activity);
                        tr1s.LayoutParameters = new TableRow.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
                        tr1s.SetPadding(5, 5, 4, 4);

                        TextView txtHeading = new TextView(this.Activity);
                        txtHeading.Text = Heading_URL[0];
                        txtHeading.SetTextColor(Android.Graphics.Color.ParseColor("#000000"));
                        txtHeading.SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
                        txtHeading.LayoutParameters = new TableRow.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
                        tr1s.AddView(txtHeading);
                        tblVideoList.AddView(tr1s, new TableLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent));

                        //Divider
                        TableRow tr2 = new TableRow(this.Activity);
                        tr2.SetBackgroundColor(Android.Graphics.Color.ParseColor("#E5DEDD"));
                        tr2.LayoutParameters = new TableRow.LayoutParams(LinearLayout.LayoutParams.MatchParent, 1);
                        tr2.SetPadding(5, 5, 4, 4);
                        TextView Line = new TextView(this.Activity);
                        Line.Text = "";
                        Line.LayoutParameters = new TableRow.LayoutParams(LinearLayout.LayoutParams.MatchParent, 1);
                        tr2.AddView(Line);
                        tblVideoList.AddView(tr2, new TableLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, 1));

                        iRowCount++;
                    }
                }
            }
            catch (System.Exception ex)
            {

            }
        }       
        /// <summary>
        /// Highlights the tapped row, then replaces this fragment with Video_Play in frameLayout,
        /// handing over the URL and heading as arguments.
        /// </summary>
        public void tr_Click(Object sender, EventArgs e)
        {
            TableRow tr = sender as TableRow;
            tr.Selected = true;
            tr.SetBackgroundColor(Android.Graphics.Color.Cyan);

            string[] Heading_URL = tr.Tag.ToString().Split('#');
            Bundle args = new Bundle();
            args.PutString("URL", Heading_URL[0]);
            args.PutString("Heading", Heading_URL[1]);
            var transaction = FragmentManager.BeginTransaction();
            Video_Play newFragment = new Video_Play();
            transaction.Add(Resource.Id.frameLayout, newFragment);
            // Removing this fragment in the same transaction as the add makes the swap a single
            // step.
            transaction.Remove(this);
            transaction.Commit();            

            newFragment.Arguments = args;
        }
        /// <summary>
        /// Runs synchronously on a worker thread and clears the list first, so a reload does not
        /// duplicate entries. An element missing Heading or VideoURL throws and ends the loop,
        /// keeping the entries already added.
        /// </summary>
        public void GetVideoList()
        {
            try
            {
                VideoList.Clear();
                var obj = webConnetor.GetVideos_Event();
                JArray JsonVal = JArray.Parse(obj);
                for (int i = 0; i < JsonVal.Count; i++)
                {
                    string Contents = JsonVal[i]["Heading"].ToString() + "\u001f" + JsonVal[i]["VideoURL"].ToString();
                    VideoList.Add(Contents);
                }
            }
            catch (System.Exception ex)
            {

            }
        }
        /// <summary>
        /// Downloads the bytes synchronously and decodes them. It returns null for an empty
        /// response or data that is not a decodable image; network errors propagate to the caller.
        /// </summary>
        private Bitmap GetImageBitmapFromUrl(string url)
        {
            Bitmap imageBitmap = null;

            using (var webClient = new WebClient())
            {
                var imageBytes = webClient.DownloadData(url);
                if (imageBytes != null && imageBytes.Length > 0)
                {
                    imageBitmap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
                }
            }

            return imageBitmap;
        }

        /// <summary>
        /// Grabs a frame at the given millisecond time from a media file and returns it as a JPEG
        /// stream at quality 80, or null when no frame is available.
        /// </summary>
        public System.IO.Stream GenerateThumbImage(string filePath, long millisecond)
        {
            MediaMetadataRetriever mmr = new MediaMetadataRetriever();

            mmr.SetDataSource(filePath);

            // The retriever takes the time in microseconds.
            Bitmap bitmap = mmr.GetFrameAtTime(millisecond * 1000);
            // The retriever is released as soon as the frame is read, before compression.
            mmr.Release();
            if (bitmap != null)
            {
                System.IO.MemoryStream stream = new System.IO.MemoryStream();
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 80, stream);
                // Rewinds so a reader starts at the first JPEG byte instead of at the end, where
                // Compress left the position.
                stream.Position = 0;
                return stream;
            }
            else
            {
                return null;
            }
        }
    }
}
