/*
 * Runs the editor window for a tree of entities and relations: one root Entity is the item shown
 * in the TV tree view, edited through context menus and a side panel of couplings and priorities,
 * and read from or written to XML through XMLManager. A pruning run walks the tree breadth first
 * and tags specialization and multiple relations. It then waits for entity clicks, each of which
 * pushes a SpecializationCommand onto the undo stack. When no specialization is left, PruningElse
 * applies the multiple and multi-spec commands and offers to save the result under a
 * "[p]name@extension" file name. The flags IsSaved, IsInPruning and IsPruningEnd are shared by the
 * handlers and by the CanExecute callbacks, which use them to allow or block Save, Print, Undo and
 * Redo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Collections.ObjectModel;
using System.Xml;
using System.Windows.Input;
using System.ComponentModel;
using NewSES_Editor_WPF.Exceptions;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using NewSES_Editor_WPF.Printing;
using System.Printing;
using System.Windows.Xps.Packaging;
using System.Windows.Documents;
using System.Windows.Xps;
using SES;

namespace NewSES_Editor_WPF
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Entity shown as the single item of TV. It is replaced by clearTree, by loading, by
        /// OnNewClick and by changeRoot, which is handed to SpecializationCommand as a delegate.
        /// </summary>
        Entity root;
        string fileName = null;
        /// <summary>
        /// Tag written after "@" in a pruned file name. OnPruningClick asks for it only while it is
        /// null, so it is asked once per tree until clearTree resets it.
        /// </summary>
        string extensionName = null;
        /// <summary>
        /// Bound title text; setTitle builds it from the file path.
        /// </summary>
        public static readonly DependencyProperty WindowTitleProperty =
            DependencyProperty.Register("WindowTitle", typeof(string), typeof(MainWindow), new UIPropertyMetadata(null));
        /// <summary>
        /// Registered with Inherits, so elements inside the window read the same pruning state
        /// through WPF property inheritance.
        /// </summary>
        public static readonly DependencyProperty IsInPruningProperty =
            DependencyProperty.RegisterAttached("IsInPruning",
              typeof(bool), typeof(MainWindow), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));
        /// <summary>
        /// True after a load or save and false after any edit. OnNewClick and OnPruningClick read
        /// it to see whether a save dialog was completed.
        /// </summary>
        public static readonly DependencyProperty IsSavedProperty =
            DependencyProperty.Register("IsSaved", typeof(bool), typeof(MainWindow));

        /// <summary>
        /// Reads and writes the tree as XML. The merge handler uses its DelayCoupling and
        /// DelayPriority helpers.
        /// </summary>
        XMLManager XmlManager = new XMLManager();
        /// <summary>
        /// Relative path, so PATH.ini is resolved against the process working directory.
        /// </summary>
        public const string INI = "./PATH.ini";
        /// <summary>
        /// True once pruning has finished, or when a pruned file is loaded. While IsInPruning is
        /// true, Save and Print are enabled only when this is true.
        /// </summary>
        bool IsPruningEnd = false;
        /// <summary>
        /// Set when a "[p]...@..." file was loaded; OnPruningClick refuses to start a new run on
        /// such a tree.
        /// </summary>
        bool IsLoadedPES = false;
        /// <summary>
        /// Counts printLog calls to number the log lines. It is reset whenever the log box is
        /// cleared.
        /// </summary>
        int ErrorCount = 0;
        /// <summary>
        /// Pruning commands that can be undone. Only OnEntityClick and PruningElse push onto this
        /// stack.
        /// </summary>
        Stack<ICommand> undoStack;
        Stack<ICommand> redoStack;

        /// <summary>
        /// Starts with an empty root entity, no file name and pruning off, before any file is
        /// opened.
        /// </summary>
        public MainWindow()
        {
            this.InitializeComponent();
            root = new Entity();
            TV.Items.Add(root);
            // SpecializationSet is static, so it is emptied here; otherwise specializations left
            // from earlier use would count as pending in OnEntityClick.
            Relation.SpecializationSet.Clear();
            IsSaved = false;
            IsInPruning = false;
            setTitle(null);
            undoStack = new Stack<ICommand>();
            redoStack = new Stack<ICommand>();
            IsPruningEnd = false;
            ErrorCount = 0;

            /// 쓰레기 값 방지
            if (!File.Exists(INI))
            {
                // The default project path is written only when PATH.ini does not exist yet, so a
                // path chosen earlier through OnPathClick is kept. WritePrivateProfileString
                // returns zero on failure, which is logged.
                if (C_INIF.WritePrivateProfileString("ProjectPath", "PATH",
                    @"C:\devs-objectc\projects", INI) == 0)
                { printLog("Cannot write filepath in INI file"); }
            }
        }

        /// <summary>
        /// 트리의 루트 엔티티를 변경하는 함수
        /// </summary>
        /// <param name="entity">변경할 루트 엔티티</param>
        /// <returns>변경되기 전의 루트 엔티티</returns>
        public Entity changeRoot(Entity entity)
        {
            // The previous root is returned so the caller can put it back later. TV is cleared and
            // refilled so the new root is its one item, and childModified is called on the new
            // root so the view reflects its children.
            Entity e = root;
            root = entity;
            TV.Items.Clear();
            TV.Items.Add(root);
            root.childModified();
            return e;
        }

        /// <summary>
        /// 타이틀을 출력하는 함수
        /// </summary>
        /// <param name="filepath">열었거나 저장한 파일의 경로</param>
        private void setTitle(string filepath)
        {
            // Example: "models\car.xml" gives the title "SES-Editor  car [models]". A null path,
            // as after clearTree, shows only the program name.
            if (filepath != null)
            {
                string filename = System.IO.Path.GetFileNameWithoutExtension(filepath);
                string wholename = System.IO.Path.GetDirectoryName(filepath);
                WindowTitle = "SES-Editor  " + filename + " [" + wholename + "]";
            }
            else WindowTitle = "SES-Editor";
        }

        /// <summary>
        /// 파일이 저장됐는지 안됐는지 알려주는 프로퍼티
        /// 저장됐으면 true, 안됐으면 false
        /// </summary>
        public bool IsSaved
        {
            // Backed by a dependency property, so XAML bindings see changes without
            // PropertyChanged.
            get { return (bool)GetValue(IsSavedProperty); }
            set { SetValue(IsSavedProperty, value); }
        }

        /// <summary>
        /// 선택적 분해에 대한 정보를 명시하는 프로퍼티
        /// 진행 중이면 true, 안했으면 false
        /// </summary>
        public bool IsInPruning
        {
            get
            {
                // Read from the dependency property, so a value inherited or set in XAML is what
                // the code sees.
                return (bool)GetValue(IsInPruningProperty);
            }
            set
            {
                // PropertyChanged is raised as well as the dependency property change, for
                // bindings that go through INotifyPropertyChanged.
                SetValue(IsInPruningProperty, value);
                OnPropertyChanged("IsInPruning");
                // While pruning, the coupling and priority inputs are disabled so the relations
                // being pruned cannot be edited. The input handlers also return early on
                // IsInPruning, as a second guard.
                if (value)
                {
                    srcCB.IsEnabled = false;
                    dstCB.IsEnabled = false;
                    outportCB.IsEnabled = false;
                    inportCB.IsEnabled = false;
                    nameCB.IsEnabled = false;
                    priorityTB.IsEnabled = false;
                }
                else
                {
                    srcCB.IsEnabled = true;
                    dstCB.IsEnabled = true;
                    outportCB.IsEnabled = true;
                    inportCB.IsEnabled = true;
                    nameCB.IsEnabled = true;
                    priorityTB.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// 타이틀 프로퍼티
        /// </summary>
        public string WindowTitle
        {
            get { return (string)GetValue(WindowTitleProperty); }
            set { SetValue(WindowTitleProperty, value); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Raised only when something has subscribed, since the event is null with no handlers.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /* logger function */
        /// <summary>
        /// 타이틀에서 오류 발생 시 호출, 메세지와 몇 번째 줄에서 오류인지 메시지 박스에 출력해줌
        /// </summary>
        /// <param name="message">에러 메시지</param>
        public void printLog(string message)
        {
            // Shows a modal box first, then appends a numbered line to TB_Log and scrolls to it,
            // so the log keeps every message the user has dismissed.
            string caption = "ERROR";
            MessageBox.Show(message, caption);
            // ErrorCount is incremented before formatting, so the first message is numbered 1. The
            // "{0,2:N0}" format pads to two characters, e.g. the third error reads "[LINE  3]
            // message".
            TB_Log.AppendText("[LINE " + string.Format("{0,2:N0}", ++ErrorCount)
                + "] " + message + "\n");
            TB_Log.ScrollToEnd();
        }

        /* this is menu item function */

        private void OnExitClick(object sender, ExecutedRoutedEventArgs e)
        {
            // Close raises the Closing event, so mainWindow_Closing still asks for confirmation.
            Close();
        }

        /// <summary>
        /// 기존에 있던 루트 엔티티 지우는 함수
        /// </summary>
        private void clearTree()
        {
            // Detaches the tree from the view before deleting the old root, then empties Entity's
            // name dictionary so findEntityByName no longer finds old names.
            TV.Items.Clear();
            if (root != null) root.delete();
            root = null;
            Entity.DictClear();

            // root관련 고려하여 Title 변경, 초기화 진행
            IsSaved = false;
            // Every pruning flag is reset here so the next tree starts outside any pruning run;
            // IsInPruning also re-enables the panel inputs.
            IsInPruning = false;
            IsPruningEnd = false;
            IsLoadedPES = false;
            extensionName = null;
            fileName = null;
            setTitle(null);
            // Fresh stacks drop commands that refer to nodes of the deleted tree.
            undoStack = new Stack<ICommand>();
            redoStack = new Stack<ICommand>();
        }

        /// <summary>
        /// New 메뉴아이템에 대한 핸들러, 이전 tree를 파괴하고 새로운 tree를 만듦
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnNewClick(object sender, ExecutedRoutedEventArgs e)
        {
            // Yes saves first and only replaces the tree when the save completed; No replaces it
            // at once; Cancel keeps the tree.
            string caption = "Are you sure?";
            string message = "Do you want to save the changes?";
            MessageBoxResult result =
            MessageBox.Show(message, caption, MessageBoxButton.YesNoCancel);

            // 이미 만들어진 트리가 있을 경우 저장할지 물어 본 후에 tree 삭제 후 생성
            if (result == MessageBoxResult.Yes)
            {
                // If the user cancels the save dialog started here, the tree is kept.
                OnSaveClick(sender, e);
                if (!IsSaved) return;
                clearTree();
                root = new Entity();
                TV.Items.Add(root);
                attrbPanelClose();
            }
            else if (result == MessageBoxResult.No)
            {
                // A new empty Entity becomes root, and the attribute panel is closed because it
                // may still show a relation of the old tree.
                clearTree();
                root = new Entity();
                TV.Items.Add(root);
                attrbPanelClose();
            }
            // These resets run for every answer, Cancel included, so the depth and node labels and
            // the log are cleared even when the tree is kept.
            txtBtn1.BtnTextStr = "Depth";
            txtBtn2.BtnNodeStr = "Node";
            TB_Log.Clear();
            ErrorCount = 0;
        }

        /// <summary>
        /// 파일을 로드하는 함수,
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoadClick(object sender, ExecutedRoutedEventArgs e)
        {
            // The dialog starts in a "projects" folder beside the working directory, resolved to a
            // full path.
            OpenFileDialog dialog = new OpenFileDialog();
            string _INIT_SAVPATH = System.IO.Path.Combine(Directory.GetCurrentDirectory(),
                    @"..\projects");
            dialog.InitialDirectory = System.IO.Path.GetFullPath(_INIT_SAVPATH);
            dialog.AddExtension = true;
            dialog.Filter = "XML Files (*.xml)|*.xml";

            if (dialog.ShowDialog() == true)
            {
                // The old tree is cleared before loading because XmlManager fills this.root
                // through an out parameter.
                clearTree();
                fileName = dialog.FileName;
                setTitle(fileName);
                
                // A file named like "[p]car@v1" is a pruned tree; any other name is loaded as an
                // ordinary tree.
                string regex = @"\[p\].+@.+";
                string loadedPESname = System.IO.Path.GetFileNameWithoutExtension(this.fileName);
                Regex PESregex = new Regex(regex);
                if (PESregex.IsMatch(loadedPESname))
                {
                    // A pruned tree opens with pruning marked as in progress and already finished,
                    // so editing stays disabled while Save and Print stay enabled.
                    if (!XmlManager.LoadPESFromXML(dialog.FileName, out this.root))
                        printLog("Fail to load PES file");
                    IsInPruning = true;
                    IsPruningEnd = true;
                    // Substring(3) drops the "[p]" prefix; for "[p]car@v1", splitting on '@' gives
                    // fileName "car" and extensionName "v1".
                    string[] splited = loadedPESname.Substring(3).Split('@');
                    fileName = splited[0];
                    extensionName = splited[1];
                    IsLoadedPES = true;
                }
                else
                {
                    // On a failed ordinary load the tree is cleared again and a new empty root is
                    // used, so TV never receives a null root.
                    if (!XmlManager.LoadFromXML(dialog.FileName, out this.root))
                    {
                        printLog("Fail to load SES file");
                        // root가 null값으로 불려오는 오류 방지 / attribute panel이 열려있는 문제 방지
                        clearTree(); root = new Entity();
                        attrbPanelClose();
                    }
                    IsInPruning = false;
                    IsPruningEnd = false;
                }
                // The root is added to TV only here, after both branches have set it.
                TV.Items.Add(root);
                // A loaded tree matches its file, so it counts as saved.
                IsSaved = true;

                txtBtn1.BtnTextStr = "Depth";
                txtBtn2.BtnNodeStr = "Node";
                TB_Log.Clear();
                ErrorCount = 0;
            }
        }

        /// <summary>
        /// 다른 이름으로 저장하는 핸들러
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSaveAsClick(object sender, ExecutedRoutedEventArgs e)
        {
            // Writes the tree to a newly chosen file, which then becomes fileName for later plain
            // saves.
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.AddExtension = true;
            dialog.Filter = "XML Files (*.xml)|*.xml";

            // root node 이름으로 파일 이름 초기화
            dialog.FileName = root.getName();

            // When the dialog is cancelled nothing changes and IsSaved keeps its value, which
            // callers check to detect the cancel.
            if (dialog.ShowDialog() == true)
            {
                // 파일에 XML로 저장하는 함수 (XML 매니저에 위치)
                XmlManager.SaveToXML(dialog.FileName, root);

                // filename 갱신
                fileName = dialog.FileName;
                IsSaved = true;
                setTitle(fileName);
            }

        }

        /// <summary>
        /// 입력 파일에 덮어 씌우는 핸들러 입니다. 따로 파일 다이얼로그를 사용하지 않습니다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSaveClick(object sender, ExecutedRoutedEventArgs e)
        {
            // The pattern is not anchored, so any name containing ".xml" passes. A null name, as
            // for a new tree or a loaded pruned tree, goes to Save As instead.
            Regex regex = new Regex(@".*\.xml");
            if (fileName != null && regex.IsMatch(fileName))
            {
                // 파일에 XML로 저장하는 함수 (XML 매니저에 위치)
                XmlManager.SaveToXML(fileName, root);
                IsSaved = true;
                setTitle(fileName);
            }
            else
            {
                // Save As sets fileName, IsSaved and the title itself when the user confirms.
                OnSaveAsClick(sender, e);
            }
        }

        /// <summary>
        /// 프린트 대화 상자를 출력하는 핸들러
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPrintClick(object sender, ExecutedRoutedEventArgs e){
            // Prints zoomBox, the element that holds the scaled tree view.
            System.Windows.Controls.PrintDialog printDialog = new System.Windows.Controls.PrintDialog();
            if (printDialog.ShowDialog() == true)
            {
                // The visual is printed at its current on-screen zoom.
                printDialog.PrintVisual(zoomBox, "test");
            }
        }

        /// <summary>
        /// 인쇄 미리보기를 출력하는 핸들러
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPrintPreviewClick(object sender, ExecutedRoutedEventArgs e)
        {
            // Writes zoomBox into an in-memory XPS package and shows it in a PrintPreviewWindow,
            // without creating a file.
            using (MemoryStream stream = new MemoryStream())
            {
                // MS에서 MemoryStream으로 출력하는 예제 소스 코드를 기반으로 만들었습니다.
                using (System.IO.Packaging.Package container = System.IO.Packaging.Package.Open(stream,
                    FileMode.Create, FileAccess.ReadWrite))
                {
                    // XpsDocument locates the package through this URI, so the package is
                    // registered under it in PackageStore first.
                    string memoryStreamURL = "memorystream://data.xps";
                    Uri packageStoreUri = new Uri(memoryStreamURL);
                    System.IO.Packaging.PackageStore.AddPackage(packageStoreUri, container);
                    XpsDocument document = new XpsDocument(container, System.IO.Packaging.CompressionOption.Maximum,
                                                               memoryStreamURL);
                    XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(document);
                    PrintTicket printTicket = new PrintTicket();
                    // The preview is laid out on an ISO A4 page.
                    printTicket.PageMediaSize = new PageMediaSize(PageMediaSizeName.ISOA4);
                    writer.Write(zoomBox, printTicket);
                    // The fixed document sequence is taken before the document is closed and is
                    // what the preview window displays.
                    FixedDocumentSequence seq = document.GetFixedDocumentSequence();
                    document.Close();
                    PrintPreviewWindow ppWindow = new PrintPreviewWindow(seq);
                    ppWindow.Owner = this;
                    ppWindow.ShowDialog();
                    // Runs after the modal preview returns, which frees the URI for the next
                    // preview.
                    System.IO.Packaging.PackageStore.RemovePackage(packageStoreUri);
                }
            }
        }

        /// <summary>
        /// 프루닝 버튼 클릭 시 선택적 분해를 진행하는 핸들러입니다.
        /// a random specialization set을 선택하고, rightside tacking을 진행합니다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPruningClick(object sender, RoutedEventArgs e)
        {
            // A loaded pruned tree cannot be pruned again.
            if (IsLoadedPES) return;

            // 진행 중이지 않고 저장이 되어있지 않으면 저장을 하도록 합니다.
            if (!IsSaved)
            {
                // Runs the Save As command. If the user cancels the dialog, IsSaved stays false
                // and pruning does not start.
                ApplicationCommands.SaveAs.Execute(null, null);
                // 그래도 저장이 안된 경우 return합니다.
                if (!IsSaved) return;
            }

            // The extension tag is needed later to name the pruned file, so a cancelled tag dialog
            // also stops pruning.
            if (extensionName == null)
            {
                bool? result;
                ExtensionNameWindow dialog = new ExtensionNameWindow();
                result = dialog.ShowDialog();

                if (result == true) { 
                    extensionName = dialog.ExtensionName;
                }
                else{
                    return;
                }
            }

            // From here the tree is in pruning mode: inputs are disabled and Save and Print wait
            // for IsPruningEnd.
            IsInPruning = true;
            IsPruningEnd = false;
            // Redo entries from an earlier run are dropped so they cannot be replayed on the new
            // run.
            redoStack.Clear(); // undo를 통해 수정할 수 없게 함.
            // Breadth-first walk from the root. Relations and entities alternate by level, so each
            // dequeued node is one or the other.
            Queue<Relation> specType = new Queue<Relation>();
            Queue<INode> bfsQ = new Queue<INode>();
            bfsQ.Enqueue(root);
            while (bfsQ.Count != 0)
            {
                INode tmp = bfsQ.Dequeue();
                // Each relation's priority list is put in order before any pruning command uses
                // it.
                if (tmp is Relation)
                {
                    // priority node 순서대로 정렬하기
                    (tmp as Relation).rearrangePriority();
                    // Specialization and multiple relations are queued in breadth-first order, so
                    // shallower ones are tagged first.
                    if ((tmp as Relation).Type == RelType.SPECIALIZATION || (tmp as Relation).Type == RelType.MULTIPLE)
                    {
                        specType.Enqueue(tmp as Relation);
                    }
                    foreach (Entity child in (tmp as Relation).Children)
                        bfsQ.Enqueue(child);
                }
                else
                {
                    foreach (Relation child in (tmp as Entity).Children)
                        bfsQ.Enqueue(child);
                }
            }
            // Holds the specializations the user must resolve by clicking.
            List<Relation> list = new List<Relation>();
            while (specType.Count > 0)
            {
                Relation next = specType.Dequeue();
                // A specialization's parent is an entity and that entity's parent is a relation,
                // or null at the root.
                if (next.Type == RelType.SPECIALIZATION)
                {
                    Relation grandparent = next.getParent().getParent() as Relation;
                    // A specialization under an entity whose own relation is MULTIPLE is not
                    // offered for clicking; the multiple relation is tagged MULTISPEC and
                    // PruningElse handles it.
                    if (grandparent != null && grandparent.Type == RelType.MULTIPLE)
                    {
                        grandparent.changePruningType(PruningType.MULTISPEC);
                    }
                    else
                    {
                        // Any other specialization goes into the list and the shared
                        // SpecializationSet, and is tagged so its children become clickable
                        // choices.
                        list.Add(next);
                        Relation.SpecializationSet.Add(next);
                        next.changePruningType(PruningType.SPECIALIZATION);
                    }
                }
                else if (next.Type == RelType.MULTIPLE)
                {
                    // Multiple relations are tagged here and only processed in PruningElse, after
                    // every specialization is resolved.
                    next.changePruningType(PruningType.MULTIPLE);
                }
            }
            // Each choice entity is tagged SPECIALIZATION; OnEntityClick acts only on entities
            // with that tag.
            foreach (Relation relation in list)
            {
                foreach (Entity entity in relation.Children)
                {
                    entity.changePruningType(PruningType.SPECIALIZATION);
                }
            }
            // With no specialization to choose from, the remaining multiple and multi-spec work
            // runs at once.
            if (list.Count == 0)
            {
                PruningElse();
            }
        }

        /// <summary>
        /// [Ctrl+Z] 수행시 실행될 수 있는 이벤트입니다. 이벤트가 발생하는 조건은 TV에 IsFocused 속성을 가진 경우입니다.
        /// Undo를 수행 시 undo스택에서 undo해서 redo스택으로 스택으로 push합니다.
        /// </summary>
        /// <param name="sender">PromptPane을 호출한 인스턴스 입니다.</param>
        /// <param name="e">이벤트를 받는 매개변수 입니다.</param>
        private void OnUndoClick(object sender, ExecutedRoutedEventArgs e)
        {
            // Undo pops the newest pruning command, reverses it and keeps it for Redo.
            if (undoStack.Count == 0) return;
            ICommand command = undoStack.Pop();
            command.UnExecute();
            redoStack.Push(command);
            // After any undo the run counts as unfinished, which disables Save and Print until
            // pruning ends again.
            IsPruningEnd = false;
        }

        /// <summary>
        /// [Ctrl+Y] 수행시 실행될 수 있는 이벤트입니다. 이벤트가 발생하는 조건은 TV에 IsFocused 속성을 가진 경우입니다.
        /// Redo를 수행 시 redo스택에서 redo해서 undo스택으로 스택으로 push합니다.
        /// </summary>
        /// <param name="sender">PromptPane을 호출한 인스턴스 입니다.</param>
        /// <param name="e">이벤트를 받는 매개변수 입니다.</param>
        private void OnRedoClick(object sender, ExecutedRoutedEventArgs e)
        {
            // Redo replays the newest undone command and returns it to the undo stack.
            if (redoStack.Count == 0) return;
            ICommand command = redoStack.Pop();
            command.Execute();
            undoStack.Push(command);
            // Redoing the last step with no specialization left open finishes pruning again.
            IsPruningEnd = redoStack.Count == 0 && Relation.SpecializationSet.Count == 0;
        }

        /// <summary>
        /// PATH.ini 파일을 생성하거나 변경하는 핸들러입니다. code.xml 파일을 저장할 경로를 저장합니다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPathClick(object sender, RoutedEventArgs e)
        {
            // The path is read into a 100-character buffer, so at most 99 characters come back;
            // "error" is returned when the key is missing.
            StringBuilder path = new StringBuilder(100);
            C_INIF.GetPrivateProfileString("ProjectPath", "PATH", "error", path, 100, INI);
            PathWindow pathWindow = new PathWindow();
            // The dialog is filled with the current stored path.
            pathWindow.P_PATH.Text = path.ToString();
            bool? result = pathWindow.ShowDialog();
            if (result == true)
            {
                // Only a confirmed dialog overwrites the stored path.
                C_INIF.WritePrivateProfileString("ProjectPath", "PATH", pathWindow.P_PATH.Text, INI);
            }
        }

        /// <summary>
        /// 노드 우클릭 시 컨텍스트 메뉴에서 add를 호출할 경우 발생할 수 있는 핸들러입니다.
        /// </summary>
        /// <param name="sender">컨텍스트 메뉴의 add 메뉴 아이템입니다.</param>
        /// <param name="e">이벤트를 받는 매개변수 입니다.</param>
        private void OnAddClick(object sender, RoutedEventArgs e)
        {
            // 이곳에서 메뉴아이템의 부모 컨텍스트 메뉴를 가져옴
            ContextMenu contextMenu = (sender as MenuItem).Parent as ContextMenu;
            // The clicked MenuItem's parent must be the ContextMenu, whose PlacementTarget is the
            // node border that was right-clicked.
            if (contextMenu == null)
            {
                MessageBox.Show("MainWindow.xaml.cs : not contextmenu error Line : " + Logging.__LINE__());
                return;
            }

            if (contextMenu.PlacementTarget != null)
            {
                // The border's DataContext is the Entity or Relation the node displays.
                Border currentItem = contextMenu.PlacementTarget as Border;

                // Entity나 Relation으로 형 변환 진행하여 tmp에 저장
                Entity tmp1 = currentItem.DataContext as Entity;
                Relation tmp2 = null;
                // An entity always accepts a new child relation here, so only a relation's result
                // is checked.
                if (tmp1 != null)
                {
                    tmp1.addNewChild();
                } 
                else
                {
                    tmp2 = currentItem.DataContext as Relation;
                    // addNewChild returns false when the relation cannot take another child, e.g.
                    // a multiple decomposition that already has one.
                    bool result = tmp2.addNewChild();
                    if (result==false)
                    {
                        printLog("Cannot add child node - Multiple Decomposition can have only one child.");
                        return;
                    }
                }
                // Marked unsaved only after a child was actually added.
                IsSaved = false;
            }
        }

        /// <summary>
        /// 노드 우클릭 시 컨텍스트 메뉴에서 delete를 호출할 경우 발생할 수 있는 핸들러입니다.
        /// </summary>
        /// <param name="sender">컨텍스트 메뉴의 delete 메뉴 아이템입니다.</param>
        /// <param name="e">이벤트를 받는 매개변수 입니다.</param>
        private void OnDeleteClick(object sender, RoutedEventArgs e)
        {
            // 이곳에서 메뉴아이템의 부모 컨텍스트 메뉴를 가져옴
            ContextMenu contextMenu = (sender as MenuItem).Parent as ContextMenu;
            // The node is found the same way as in OnAddClick, through the context menu's
            // placement target.
            if (contextMenu == null)
            {
                MessageBox.Show("MainWindow.xaml.cs : not contextmenu error Line : " + Logging.__LINE__());
                return;
            }
            if (contextMenu.PlacementTarget != null)
            {
                Border currentItem = contextMenu.PlacementTarget as Border;
                Entity tmp1 = currentItem.DataContext as Entity;
                Relation tmp2 = null;
                if (tmp1 != null)
                {
                    // Only the root has no parent, so the tree always keeps a root.
                    if (tmp1.getParent() == null)
                    {
                        printLog("Cannot delete root node");
                        return;
                    }

                    // The name is read after deleteNode and is then used to clean the relation
                    // shown in the attribute panel.
                    tmp1.deleteNode();
                    string _delname = tmp1.getName();
                    // Only the relation currently in the panel is cleaned; it loses every priority
                    // and coupling row that names the deleted entity.
                    Relation tmp3 = attrbPanel.DataContext as Relation;
                    if (tmp3 != null)
                    {
                        for (int i = 0; i < tmp3.Priority.Count;i++)
                        {
                            if (tmp3.Priority[i].Name == _delname)
                            {
                                // After RemoveAt the following row moves into slot i, so i is
                                // decremented to check that slot again. With rows [A, X, X] and X
                                // deleted, both X rows are removed.
                                tmp3.Priority.RemoveAt(i--);
                            }
                        }

                        // A coupling is removed when the deleted name is its source or its
                        // destination.
                        for (int i = 0; i < tmp3.Coupling.Count; i++)
                        {
                            if (tmp3.Coupling[i].Source == _delname || tmp3.Coupling[i].Destination == _delname)
                            {
                                tmp3.Coupling.RemoveAt(i--);
                            }
                        }
                    }
                }
                else
                {
                    // A relation is deleted without any panel clean-up.
                    tmp2 = currentItem.DataContext as Relation;
                    tmp2.deleteNode();
                }
            }
            // Set even when the root deletion was refused.
            this.IsSaved = false;
        }

        /// <summary>
        /// Entity나 Relation 이름 변경에 대한 핸들러입니다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRenameClick(object sender, RoutedEventArgs e)
        {
            // Renaming edits in place: the TextBlock holding the name is swapped for a TextBox in
            // the same StackPanel, and the handlers below swap it back.
            TextBox rename = new TextBox();
            ContextMenu contextMenu = (sender as MenuItem).Parent as ContextMenu;

            if (contextMenu == null)
            {
                MessageBox.Show("MainWindow.xaml.cs : not contextmenu error");
                return;
            }

            if (contextMenu.PlacementTarget != null)
            {
                // The node template is expected to be Border, then Label, then StackPanel, with
                // the name TextBlock first.
                Border bdr = (contextMenu.PlacementTarget as Border);
                Label lb = (bdr.Child as Label);
                StackPanel sp = (lb.Content as StackPanel);
                TextBlock name = (sp.Children[0] as TextBlock);
                Entity entity = bdr.DataContext as Entity;
                // The panel relation is captured now, so the LostFocus handler updates the
                // couplings and priorities of the relation that was open when the rename began.
                Relation relation = attrbPanel.DataContext as Relation;
                // A plural entity shows one extra trailing character, which is left out of the
                // edited text.
                if (entity.IsPlural)
                {
                    rename.Text = name.Text.Substring(0, name.Text.Length - 1);
                }
                else
                {
                    rename.Text = name.Text;
                }
                // pastname is the name as first shown for editing and is used to restore and to
                // detect an unchanged name.
                string pastname = rename.Text;
                rename.SelectAll();

                // Putting the TextBox at index 0 keeps it where the name was displayed.
                sp.Children.Remove(name);
                sp.Children.Insert(0, rename);

                // The rename is committed when the TextBox loses focus; a rejected name is put
                // back to pastname and not stored.
                rename.LostFocus += delegate (object o, RoutedEventArgs args)
                {
                    // Surrounding spaces are trimmed; an empty result and a name that fails
                    // reserved_chk both restore the old name.
                    string str = rename.Text.Trim();
                    if (str == "")
                    {
                        rename.Text = pastname;
                        printLog("A node cannot have blank name");
                    }
                    else if (reserved_chk(str))
                    {
                        rename.Text = pastname;
                        printLog("A node cannot have reverved(-,+,*,/ ... etc) word");
                    }
                    // Enter and Escape may already have put the TextBlock back, so it is inserted
                    // only when missing.
                    sp.Children.Remove(rename);
                    if (!sp.Children.Contains(name)) sp.Children.Insert(0, name);
                    entity = bdr.DataContext as Entity;
                    // An entity over a multiple decomposition gets "S" appended, e.g. typing "CAR"
                    // stores "CARS".
                    if (entity.Children.Count > 0 && (entity.Children[0] as Relation).Type == RelType.MULTIPLE)
                        rename.Text += "S"; 
                    // An unchanged name stops here without calling setName2 or touching the
                    // relation.
                    if (rename.Text == pastname) return;

                    // setName2 returns 0 on success; 1, 2, 3 and 4 mean a clash with the parent, a
                    // sibling, a child or another node, and the name is then left unchanged.
                    switch (entity.setName2(rename.Text))
                    {
                        case 0:
                            break;
                        case 1:
                            printLog("A node cannot have the same name as parent node");
                            return;
                        case 2:
                            printLog("A node cannot have the same name as sibling node");
                            return;
                        case 3:
                            printLog("A node cannot have the same name as children node");
                            return;
                        case 4:
                            printLog("A node cannot have the same name as another node");
                            return;
                    }

                    // Coupling and priority entries store names in upper case, so the new name is
                    // upper-cased before replacing the old one.
                    if (relation != null)
                    {
                        relation.replaceCoupling2(pastname, rename.Text.ToUpper());
                        relation.replacePriority(pastname, rename.Text.ToUpper());
                    }
                };
                rename.KeyDown += delegate (object o, System.Windows.Input.KeyEventArgs args)
                {
                    // Enter and Escape only swap the TextBlock back; the new name is committed in
                    // LostFocus.
                    if (args.Key == System.Windows.Input.Key.Return)
                    {
                        sp.Children.Remove(rename);
                        sp.Children.Insert(0, name);
                    }
                    else if (args.Key == System.Windows.Input.Key.Escape)
                    {
                        // Escape puts back the old text before removal, so the rename logic in
                        // LostFocus sees no change.
                        rename.Text = pastname;
                        sp.Children.Remove(rename);
                        sp.Children.Insert(0, name);
                    }
                };
                // Focus moves into the box so typing starts at once, and leaving it later triggers
                // LostFocus.
                rename.Focus();
            }
            // Set as soon as the rename starts, even if the name ends up unchanged.
            this.IsSaved = false;
        }

        /// <summary>
        /// 키워드 확인 메소드
        /// </summary>
        /// <param name="name">이름</param>
        /// <returns>true면 예약어</returns>
        bool reserved_chk(String name)
        {
            // '&' is stripped first, so it is allowed in names. The rest must be a valid C#
            // identifier and not a keyword: "A&B" passes as "AB", while "class" or "my-node" count
            // as reserved.
            name = name.Replace("&", "");
            Microsoft.CSharp.CSharpCodeProvider provider = new Microsoft.CSharp.CSharpCodeProvider();
            return !provider.IsValidIdentifier(name);
        }

        /// <summary>
        /// 노드 Merge 과정 핸들러입니다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMergeNodeClick(object sender, RoutedEventArgs e)
        {
            // Grafts the tree in an XML file onto a leaf entity. The file's root item maps onto
            // this entity, and its relations and entities are built under it as they are read.
            ContextMenu contextMenu = (sender as MenuItem).Parent as ContextMenu;
            Border currentItem = contextMenu.PlacementTarget as Border;

            Entity en = currentItem.DataContext as Entity;
            if (contextMenu == null)
            {
                MessageBox.Show("MainWindow.xaml.cs : not contextmenu error Line : " + Logging.__LINE__());
                return;
            }

            // Only a leaf can receive a merged tree; an entity with any child relation is refused.
            if (en.countChildren() != 0)
            { 
                printLog("Merge nodes is only possible in leaf node");
                return; 
            }
                    

            OpenFileDialog dialog = new OpenFileDialog();
            dialog.AddExtension = true;
            dialog.Filter = "XML Files (*.xml)|*.xml";

            if (dialog.ShowDialog() == true)
            {
                // Maps each entity to the last relation read under it; entity items attach to that
                // relation.
                Dictionary<Entity, Relation> parentDict = new Dictionary<Entity, Relation>();
                using XmlTextReader reader = new XmlTextReader(dialog.FileName);
                // No external resources are resolved while reading the merged file.
                reader.XmlResolver = null;
                INode node = null;
                // Couplings and priorities name nodes that may appear later in the file, so they
                // are collected and applied only after the whole file is read.
                List<XMLManager.DelayCoupling> delayedCoupling = new List<XMLManager.DelayCoupling>();
                List<XMLManager.DelayPriority> delayedPriority = new List<XMLManager.DelayPriority>();
                // Priority and coupling elements attach to the relation most recently read before
                // them.
                Relation prevRelation = null;
                bool read = true;
                while (read)
                {
                    try
                    {
                        // Read returns false at end of input, which ends the loop.
                        read = reader.Read();

                        if (!read) { break; }
                        // 다음 능성 검사
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            // 현재 element의 이름을 검사
                            if (reader.Name == "item")
                            {
                                // 노드타입을 정하는 메소드 
                                NODETYPE nodeType = new NODETYPE();
                                // Defaults for absent attributes: an atomic model, one member and
                                // depth 1. The zero value of NODETYPE is DECOMPOSITION, so an item
                                // with no type attribute becomes a decomposition relation.
                                Model modelType = Model.ATOMIC;
                                string name_temp = "";
                                string parent_temp = "";
                                int mems_temp = 1;
                                int depth_temp = 1;
                                // Attributes are read in any order. An unknown type value becomes
                                // a multiple decomposition, and an unknown model value stays
                                // atomic.
                                while (reader.MoveToNextAttribute())
                                {
                                    if (reader.Name == "type")
                                    {
                                        if (reader.Value == "entity")
                                        { nodeType = NODETYPE.ENTITY; }
                                        else if (reader.Value == "specialization")
                                        { nodeType = NODETYPE.SPECIALIZATION; }
                                        else if (reader.Value == "aspect")
                                        { nodeType = NODETYPE.DECOMPOSITION; }
                                        else
                                        { nodeType = NODETYPE.MULTIPLEDECOMPOSITION; }
                                    }
                                    else if (reader.Name == "name")
                                    {
                                        name_temp = reader.Value;
                                    }
                                    else if (reader.Name == "parent")
                                    {
                                        // A parent of "root" is stored as empty, which marks the
                                        // item as the file's root entity.
                                        if (reader.Value == "root")
                                        { parent_temp = ""; }
                                        else
                                        { parent_temp = reader.Value; }
                                    }
                                    else if (reader.Name == "selected")
                                    {
                                        // The "selected" attribute is ignored when merging.
                                        continue;
                                    }
                                    else if (reader.Name == "model")
                                    {
                                        if (reader.Value == "AM")
                                        { modelType = Model.ATOMIC; }
                                        else if (reader.Value == "CM")
                                        { modelType = Model.COUPLED; }
                                        else if (reader.Value == "BROADCAST")
                                        { modelType = Model.BROADCAST; }
                                        else if (reader.Value == "CONTROLLED")
                                        { modelType = Model.CONTROLLED; }
                                    }
                                    // mems 처리 detect하면, exception 처리
                                    else if (reader.Name=="members")
                                    {
                                        string str = reader.Value.Trim();
                                        try
                                        {
                                            // On a bad member count, every relation already added
                                            // under the merge node is deleted before returning, so
                                            // a failed merge leaves the node a leaf again.
                                            mems_temp = Int32.Parse(str);
                                        }
                                        catch (ArgumentNullException ex)
                                        {
                                            // Decrementing i after each delete keeps the index at
                                            // zero, so each pass deletes whichever relation is
                                            // first until countChildren reaches zero.
                                            for(int i =0; i<en.countChildren();i++)
                                            {
                                                (en.Children[i--] as Relation).deleteNode();
                                            }
                                            printLog("Member number should be a number");
                                            return;
                                        }
                                        catch (FormatException ex)
                                        {
                                            for (int i = 0; i < en.countChildren(); i++)
                                            {
                                                (en.Children[i--] as Relation).deleteNode();
                                            }
                                            printLog("Member number should be a number");
                                            return;
                                        }
                                        catch (OverflowException ex)
                                        {
                                            for (int i = 0; i < en.countChildren(); i++)
                                            {
                                                (en.Children[i--] as Relation).deleteNode();
                                            }
                                            printLog("Member number is too big");
                                            return;
                                        }
                                    }
                                    else if (reader.Name == "depth")
                                    {
                                        string str = reader.Value.Trim();
                                        try
                                        {
                                            // Zero is rejected, and a valid depth is then offset
                                            // by the merge node's depth, e.g. depth 2 under a node
                                            // at depth 3 becomes 5. Without a depth attribute the
                                            // entity keeps depth 1, unshifted.
                                            depth_temp = Int32.Parse(str);
                                            if (depth_temp == 0)
                                            {
                                                for (int i = 0; i < en.countChildren(); i++)
                                                {
                                                    (en.Children[i--] as Relation).deleteNode();
                                                }
                                                printLog("Depth number should be greater than zero");
                                                return;
                                            }
                                        }
                                        catch (ArgumentNullException ex)
                                        {
                                            for (int i = 0; i < en.countChildren(); i++)
                                            {
                                                (en.Children[i--] as Relation).deleteNode();
                                            }
                                            printLog("Depth number should be a number");
                                            return;
                                        }
                                        catch (FormatException ex)
                                        {
                                            for (int i = 0; i < en.countChildren(); i++)
                                            {
                                                (en.Children[i--] as Relation).deleteNode();
                                            }
                                            printLog("Depth number should be a number");
                                            return;
                                        }
                                        catch (OverflowException ex)
                                        {
                                            for (int i = 0; i < en.countChildren(); i++)
                                            {
                                                (en.Children[i--] as Relation).deleteNode();
                                            }
                                            printLog("Depth number is too big");
                                            return;
                                        }
                                        // depth 해줌
                                        depth_temp += en.Depth;
                                    }
                                }

                                // 엔티티
                                if (nodeType == NODETYPE.ENTITY)
                                {
                                    // root가 아닌 경우
                                    if (parent_temp != "")
                                    {
                                        // An entity with a named parent is created new and
                                        // attached to the relation recorded for that parent
                                        // entity.
                                        node = new Entity(); Relation tempRelation;

                                        try
                                        {
                                            // parentDict maps each entity to the last relation read
                                            // under it, so an entity item attaches to the relation
                                            // that came most recently before it in the file.
                                            parentDict.TryGetValue(Entity.findEntityByName(parent_temp), out tempRelation);
                                        }
                                        catch (ArgumentNullException ex)
                                        {
                                            for (int i = 0; i < en.countChildren(); i++)
                                            {
                                                (en.Children[i--] as Relation).deleteNode();
                                            }
                                            printLog("The node name does not exist");
                                            return;
                                        }
                                        
                                        
                                        // When the parent entity has no relation recorded yet, the
                                        // entity is named but not attached anywhere.
                                        if(tempRelation!=null)
                                        tempRelation.addChild(node);
                                        
                                        // sidling 체크 (이름 수정에 대한...)
                                        int ret = (node as Entity).setName2(name_temp);

                                        // merge node에 있었다가, 실패로 판단되면 전부 지워버리기
                                        if (ret != 0)
                                        {
                                            // A name clash from setName2 (1 parent, 2 sibling, 3
                                            // child, other codes another node) removes everything
                                            // merged so far and logs the reason.
                                            for(int i =0; i<en.countChildren(); i++)
                                            {
                                                (en.Children[i--] as Relation).deleteNode();
                                            }

                                            if (ret == 1)
                                            {
                                                printLog("A node cannot have the same name as parent node");
                                            }
                                            else if (ret == 2)
                                            {
                                                printLog("A node cannot have the same name as sibling node");
                                            }
                                            else if (ret == 3)
                                            {
                                                printLog("A node cannot have the same name as children node");
                                            }
                                            else
                                            {
                                                printLog("A node cannot have the same name as another node");
                                            }
                                            return;
                                        }
                                            

                                        (node as Entity).setMembers(mems_temp);
                                        (node as Entity).setModelType(modelType);
                                        (node as Entity).Depth = depth_temp;
                                    }
                                    // parent가 루트인 경우
                                    else
                                    {
                                        // 대신 머지 노드의 이름과 동일값인지 확인하고 바꿔 줌

                                        if (en.getName() != name_temp)
                                        {
                                            printLog("A node does not have same name as merge node");
                                            return;
                                        }
                                        // The file's root item maps onto the merge node itself
                                        // rather than a new entity; only an exact name match
                                        // reaches this call.
                                        en.setName2(name_temp);
                                    }
                                    
                                }
                                // relation이다.
                                else
                                {
                                    // node는 relation
                                    node = new Relation();
                                    // prevRelation remembers the last relation read; the priority and
                                    // coupling elements that follow are attached to it.
                                    Relation rel = (prevRelation = node as Relation);
                                    // A relation's parent must already exist by name, i.e. appear
                                    // earlier in the file or be the merge node.
                                    Entity parent = Entity.findEntityByName(parent_temp);
                                    if (parent == null)
                                    {
                                        for (int i = 0; i < en.countChildren(); i++)
                                        {
                                            (en.Children[i--] as Relation).deleteNode();
                                        }
                                        printLog("The node name does not exist");
                                        return;
                                    }
                                    // Recording the relation makes it the attach point for later
                                    // entity items naming this parent.
                                    parent.addChild(node);
                                    parentDict[parent] = rel;

                                    if (nodeType == NODETYPE.SPECIALIZATION)
                                        rel.changeType(RelType.SPECIALIZATION);
                                    else if (nodeType == NODETYPE.DECOMPOSITION)
                                        rel.changeType(RelType.DECOMPOSITION);
                                    else if (nodeType == NODETYPE.MULTIPLEDECOMPOSITION)
                                    { 
                                        // For a multiple decomposition the parent's last character
                                        // is dropped, e.g. "CARS" becomes "CAR"; this mirrors the
                                        // "S" added in the rename handler.
                                        parent.setName(parent.Name.Substring(0, parent.Name.Length - 1));
                                        rel.changeType(RelType.MULTIPLE);
                                    }

                                    // The relation name is set after the type, once it is attached
                                    // to its parent.
                                    rel.setName(name_temp);
                                }
                            }
                            else if (reader.Name == "priority")
                            {
                                // A priority element with a missing or empty name undoes the
                                // merge.
                                string name_temp = "";
                                while (reader.MoveToNextAttribute())
                                {
                                    if (reader.Name == "name")
                                    {
                                        name_temp = reader.Value;
                                        if (String.IsNullOrEmpty(name_temp))
                                        {
                                            for (int i = 0; i < en.countChildren(); i++)
                                            {
                                                (en.Children[i--] as Relation).deleteNode();
                                            }

                                            printLog("A node cannot have blank name");
                                            return;
                                        }
                                    }
                                }
                                // The name is kept with the current relation and applied once
                                // reading has finished.
                                delayedPriority.Add(new XMLManager.DelayPriority(prevRelation, name_temp));
                            }
                            else if (reader.Name == "coupling")
                            {
                                // All four coupling fields must be non-empty; an empty one undoes
                                // the merge and logs which field is missing.
                                string src_temp = "";

                                // outport가 senil일 수도 있으니까 empty값 허용해줘야 함.
                                string outport_temp = "";
                                string destin_temp = "";
                                string inport_temp = "";
                                while (reader.MoveToNextAttribute())
                                {
                                    if (reader.Name == "source")
                                    {
                                        src_temp = reader.Value;
                                        if (String.IsNullOrEmpty(src_temp))
                                        {
                                            for (int i = 0; i < en.countChildren(); i++)
                                            {
                                                (en.Children[i--] as Relation).deleteNode();
                                            }

                                            printLog("The coupling source does not exist");
                                            return;
                                        }
                                        
                                    }
                                    else if (reader.Name == "outport")
                                    {
                                        outport_temp = reader.Value;
                                        if (String.IsNullOrEmpty(outport_temp))
                                        {
                                            for (int i = 0; i < en.countChildren(); i++)
                                            {
                                                (en.Children[i--] as Relation).deleteNode();
                                            }

                                            printLog("The coupling outport does not exist");
                                            return;
                                        }
                                    }
                                    else if (reader.Name == "destin")
                                    {
                                        destin_temp = reader.Value;
                                        if (String.IsNullOrEmpty(destin_temp))
                                        {
                                            for (int i = 0; i < en.countChildren(); i++)
                                            {
                                                (en.Children[i--] as Relation).deleteNode();
                                            }

                                            printLog("The coupling destination does not exist");
                                            return;
                                        }
                                    }
                                    else if (reader.Name == "inport")
                                    {
                                        inport_temp = reader.Value;
                                        if (String.IsNullOrEmpty(inport_temp))
                                        {
                                            for (int i = 0; i < en.countChildren(); i++)
                                            {
                                                (en.Children[i--] as Relation).deleteNode();
                                            }

                                            printLog("The coupling inport does not exist");
                                            return;
                                        }
                                    }
                                }
                                // Added with the relation read last, to be resolved once all nodes
                                // exist.
                                delayedCoupling.Add(new XMLManager.DelayCoupling(prevRelation, src_temp, outport_temp, destin_temp, inport_temp));
                            }
                        }
                    }
                    catch (XmlException e1)
                    {
                        // Malformed XML undoes the partial merge, and the delayed couplings and
                        // priorities are not applied.
                        Console.WriteLine("Exception occurs: {0}\n", e1.Message);
                        // Same clean-up as the other failure paths, through the first-child delete
                        // loop.
                        for (int i = 0; i < en.countChildren(); i++)
                        {
                            (en.Children[i--] as Relation).deleteNode();
                        }
                        printLog("Cannot merge the node with wrong SES file");
                        return;
                    }
                }
                // Reached only when the whole file was read; couplings are applied before
                // priorities.
                foreach (XMLManager.DelayCoupling dc in delayedCoupling)
                {
                    dc.addCoupling();
                }
                foreach (XMLManager.DelayPriority dp in delayedPriority)
                {
                    dp.addPriority();
                }
            }
        }



        /// <summary>
        /// 현재 노드를 decompoistion type으로 변경합니다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPropertyDecompositionClick(object sender, RoutedEventArgs e)
        {
            // The type items sit in a submenu, so the ContextMenu is two parents up from the
            // clicked item.
            ContextMenu contextMenu = ((sender as MenuItem).Parent as MenuItem).Parent as ContextMenu;
            if (contextMenu == null) { MessageBox.Show("Line " + Logging.__LINE__() 
                + " in " + Logging.__FILE__() + "\n" +  "tm is not ContextMenu\n" + (sender as MenuItem).Parent); return; }
            if (contextMenu.PlacementTarget != null)
            {
                Border currentItem = contextMenu.PlacementTarget as Border;
                Relation rel = currentItem.DataContext as Relation;
                try
                {
                    // changeType throws AlreadyExistsException when the change is blocked by an
                    // existing node name; the parent name is shown without its last character.
                    rel.changeType(RelType.DECOMPOSITION);
                }
                catch (AlreadyExistsException _e)
                {
                    string parentName = rel.getParent().getName();
                    printLog("Cannot change the type of the node because of node " + parentName.Substring(0, parentName.Length-1));
                }

                // Marked unsaved whether or not the type change succeeded.
                IsSaved = false;
            }
            
        }

        /// <summary>
        /// 현재 노드를 specialization type으로 변경합니다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPropertySpecializationClick(object sender, RoutedEventArgs e)
        {
            // Same lookup and error handling as OnPropertyDecompositionClick, for the
            // specialization type.
            ContextMenu contextMenu = ((sender as MenuItem).Parent as MenuItem).Parent as ContextMenu;
            if (contextMenu == null) { MessageBox.Show("Line " + Logging.__LINE__() 
                + " in " + Logging.__FILE__() + "\n" +  "tm is not ContextMenu\n" + (sender as MenuItem).Parent); return; }
            if (contextMenu.PlacementTarget != null)
            {
                Border currentItem = contextMenu.PlacementTarget as Border;
                Relation rel = currentItem.DataContext as Relation;
                try
                {
                    rel.changeType(RelType.SPECIALIZATION);
                }
                catch (AlreadyExistsException _e)
                {
                    string parentName = rel.getParent().getName();
                    printLog("Cannot change the type of the node because of node " + parentName.Substring(0, parentName.Length - 1));
                }
                IsSaved = false;
            }
            
        }

        /// <summary>
        /// 현재 노드를 multiple decomposition type으로 변경합니다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPropertyMultipleClick(object sender, RoutedEventArgs e)
        {
            // Same lookup as the other type handlers. A multiple decomposition also needs exactly
            // one child, which changeType reports by returning false.
            ContextMenu contextMenu = ((sender as MenuItem).Parent as MenuItem).Parent as ContextMenu;
            if (contextMenu == null)
            {
                MessageBox.Show("Line " + Logging.__LINE__()
                + " in " + Logging.__FILE__() + "\n" + "tm is not ContextMenu\n" + (sender as MenuItem).Parent); return;
            }
            if (contextMenu.PlacementTarget != null)
            {
                Border currentItem = contextMenu.PlacementTarget as Border;
                Relation rel = currentItem.DataContext as Relation;
                try
                {
                    // A false result leaves the type unchanged and only logs the reason.
                    if (!rel.changeType(RelType.MULTIPLE))
                    { printLog("Cannot change to Multiple Decomposition - There should be only one child."); }
                }
                catch (AlreadyExistsException _e)
                {
                    string parentName = rel.getParent().getName();
                    printLog("Cannot change the type of the node because of node " + parentName + "S");
                }
                IsSaved = false;
            }
            
        }

        /*function for attribute panel*/

        /// <summary>
        /// Relation에 대한 좌클릭 핸들러입니다.
        /// specialization이면 attribute panel을 닫고, 그 외에는 panel을 열어 내용을 갱신합니다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRelationClick(object sender, RoutedEventArgs e)
        {
            // 상위 루트로 노드 클릭 이벤트가 잡히지 않도록 진행
            e.Handled = true;

            // Specialization relations have no couplings or priorities to show, so clicking one
            // closes the panel.
            Border currentItem = sender as Border;
            Relation clicked = currentItem.DataContext as Relation;
            if (clicked.Type == RelType.SPECIALIZATION)
            {
                attrbPanelClose();
            }
            else
            {
                // The panel is opened and bound to the clicked relation, then its combo box lists
                // are rebuilt for that relation.
                attrbPanelOpen();
                attrbPanel.DataContext = clicked;
                attrbPanelRenewal();
            }
        }

        /// <summary>
        /// attribute panel의 coupling, priority 콤보박스 목록을 갱신하는 함수
        /// </summary>
        private void attrbPanelRenewal()
        {
            // Coupling ends can be the parent entity or any child; priorities can only name
            // children.
            Relation relation = attrbPanel.DataContext as Relation;
            ObservableCollection<string> couplingNames = new ObservableCollection<string>();
            ObservableCollection<string> priorityNames = new ObservableCollection<string>();
            couplingNames.Add(relation.getParent().getName());
            foreach (INode child in relation.Children)
            {
                couplingNames.Add(child.getName());
                priorityNames.Add(child.getName());
            }
            srcCB.ItemsSource = couplingNames;
            dstCB.ItemsSource = couplingNames;
            // Makes sure the parent's name is not offered as a priority choice.
            priorityNames.Remove(relation.getParent().getName());
            nameCB.ItemsSource = priorityNames;
        }

        /// <summary>
        /// Entity에 대한 좌클릭 핸들러입니다.
        /// 만약 선택적 분해시 엔티티를 선택하면 핸들러가 발생합니다.
        /// 만약 디폴트 엔티티를 선택했을 경우에는 분해됩니다.
        /// 분해 후 남은 spec node가 없을 경우에는 뒤이어 선택적 분해가 진행됩니다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnEntityClick(object sender, RoutedEventArgs e)
        {
            // 상위 루트로 노드 클릭 이벤트가 잡히지 않도록 진행
            e.Handled = true;

            // The panel is closed on any entity click; only entities tagged SPECIALIZATION during
            // pruning do more.
            Border currentItem = sender as Border;
            Entity clicked = currentItem.DataContext as Entity;
            attrbPanelClose();
            if (clicked.PruningType == PruningType.SPECIALIZATION)
            {
                // Clicking a choice entity resolves its specialization: the relation above it,
                // that relation's entity, and the entity's own relation (null at the root) are
                // passed to the command.
                Relation parent = clicked.getParent() as Relation;
                Entity parent_entity = parent.getParent() as Entity;
                Relation parent_relation = (Relation)parent_entity.getParent();
                // changeRoot is handed over so the command can replace the root when the
                // specialized entity is the root.
                ICommand command = new SpecializationCommand(changeRoot, clicked, parent,
                    parent_entity, parent_relation);
                // The command is pushed before it runs, and a new choice drops the redo history.
                undoStack.Push(command);
                redoStack.Clear();
                command.Execute();
                // When the last pending specialization is resolved, the rest of pruning runs
                // immediately.
                if (Relation.SpecializationSet.Count == 0)
                {
                    PruningElse();
                }
            }
        }

        /// <summary>
        /// 프루닝 진행 후 남은 프루닝 타입에대해 진행해주는 함수입니다.
        /// multi와 multispec에 대한 진행을 해줍니다.
        /// </summary>
        private void PruningElse()
        {
            // Finishes a pruning run by applying a command to each multiple relation not yet
            // pruned, then rebuilding their child siblings and offering to save.
            Stack<Relation> Multistack = new Stack<Relation>();
            List<Relation> multipleRelations = new List<Relation>();

            // Breadth-first walk over the tree as it is after the specializations, collecting
            // multiple relations top-down.
            Queue<INode> bfsQ = new Queue<INode>();
            bfsQ.Enqueue(root);
            while (bfsQ.Count > 0)
            {
                INode tmp = bfsQ.Dequeue();
                if (tmp is Entity)
                {
                    foreach (Relation child in tmp.Children)
                        bfsQ.Enqueue(child);
                }
                else
                {
                    Relation tmp2 = tmp as Relation;
                    foreach (Entity child in tmp2.Children)
                        bfsQ.Enqueue(child);
                    if(tmp2.Type == RelType.MULTIPLE) multipleRelations.Add(tmp2);
                }
            }

            // Attempt multi pruning and multi-spec pruning on pruned structure
            foreach (Relation item in multipleRelations)
            {
                // Relations already marked IsPruned are skipped.
                if (item.IsPruned) continue;

                if (item.PruningType == PruningType.MULTIPLE)
                {
                    // A command that fails ends pruning mode at once: IsPruningEnd stays false, no
                    // siblings are rebuilt and no save is offered.
                    MultipleDecompositionCommand comm = new MultipleDecompositionCommand(item);
                    if (comm.Execute())
                    {
                        Multistack.Push(item);
                        undoStack.Push(comm);
                    }
                    else
                    {
                        IsInPruning = false;
                        return;
                    }
                }
                else if (item.PruningType == PruningType.MULTISPEC)
                {
                    // A multi-spec relation gets its own command, with the same failure handling.
                    MultiSpecCommand comm = new MultiSpecCommand(item);
                    if (comm.Execute())
                    {
                        undoStack.Push(comm);
                        Multistack.Push(item);
                    }
                    else
                    {
                        IsInPruning = false;
                        return;
                    }
                }
            }
            
            // rebuild child-siblings for multiple relations
            while (Multistack.Count > 0)
            {
                // Popping reverses the collection order, so deeper relations are rebuilt before
                // shallower ones.
                Relation next = Multistack.Pop();
                if (next.Type != RelType.MULTIPLE) continue; // just to be safe
                next.buildChildSibling();
            }

            // Marks the run finished, which enables Save and Print while pruning mode stays on.
            IsPruningEnd = true;
            if (MessageBox.Show("Do you want to save?", "Save", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                // Before : [filename].xml
                // After : [filename]\[p\]@[extensionName]
                string dirName = Path.GetDirectoryName(fileName);
                string fileNameNoExtension = Path.GetFileNameWithoutExtension(fileName);
                string fileNameExtension = Path.GetExtension(fileName);
                string prefix = Path.Combine(dirName, "[p]" + fileNameNoExtension + "@" + extensionName + fileNameExtension);
                // Written without changing fileName or IsSaved; only the title switches to the
                // pruned file.
                XmlManager.SaveToXML(prefix, root);
                setTitle(prefix);
            }
        }

        private void OnGridClick(object sender, MouseButtonEventArgs e)
        {
            // A click on the grid background hides the attribute panel.
            attrbPanelClose();
        }

        private void OnAttrbPanelClick(object sender, MouseButtonEventArgs e)
        {
            // Marking clicks inside the panel handled stops them from bubbling up and closing the
            // panel.
            e.Handled = true;
        }

        /// <summary>
        /// 숫자만 입력이 가능하도록 하는 핸들러입니다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TBNumberOnly(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Any typed text with a character outside 0-9 is rejected, e.g. "-" or "a".
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// 우선순위 입력을 위해 enter를 입력시 호출되는 핸들러입니다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPriorityInput(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter in the priority box adds the selected child with the typed priority, unless
            // pruning is on.
            if (IsInPruning) return;
            Relation relation = attrbPanel.DataContext as Relation;
            if (e.Key == Key.Return)
            {
                // Checks run in order: a child must be selected, the value must parse as an int,
                // neither name nor value may repeat, and zero is refused.
                if (nameCB.Text == "")
                {
                    this.printLog("Should select priority node");
                    return;
                }
                int prio = 0;
                try
                {
                    priorityTB.Text = priorityTB.Text.Trim();
                    // Int32.Parse throws FormatException for text that is empty or not a number,
                    // and OverflowException past the int range.
                    prio = Int32.Parse(priorityTB.Text);
                }
                catch (ArgumentNullException ex)
                {
                    this.printLog("Prioity value cannot be empty");
                    return;
                }
                catch (FormatException ex)
                {
                    this.printLog("Priority value should be a number");
                    return;
                }
                catch (OverflowException ex)
                {
                    this.printLog("Priority value is too big");
                    return;
                }
                // With an entry (A, 1) present, adding A again or any name with 1 is refused and
                // the inputs are cleared.
                for (int i = 0; i < relation.Priority.Count; i++)
                {
                    if (relation.Priority[i].Name == nameCB.Text
                        || relation.Priority[i].Priority == prio)
                    {
                        this.priorityTB.Text = null;
                        this.nameCB.Text = null;
                        priorityTB.Focus();
                        this.printLog("Cannot add the same priority or name");
                        return;
                    }
                }
                // Zero is checked after the duplicate test.
                if (prio == 0)
                {
                    this.priorityTB.Text = null;
                    this.nameCB.Text = null;
                    priorityTB.Focus();
                    this.printLog("Cannot add zero priority");
                    return;
                }
                // AddPriority stores the entry and clears the inputs only when the relation
                // accepts it.
                AddPriority(prio);
            }
        }

        /// <summary>
        /// 우선순위 입력을 위해 button을 누를 경우 호출되는 핸들러입니다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPriorityInputClick(object sender, RoutedEventArgs e)
        {
            // The button runs the same checks in the same order as the Enter handler.
            if (IsInPruning) return;
            Relation relation = attrbPanel.DataContext as Relation;
            if (nameCB.Text == "")
            {
                this.printLog("Should select priority node");
                return;
            }
            int prio = 0;
            try
            {
                priorityTB.Text = priorityTB.Text.Trim();
                prio = Int32.Parse(priorityTB.Text);
            }
            catch (ArgumentNullException ex)
            {
                this.printLog("Prioity value cannot be empty");
                return;
            }
            catch (FormatException ex)
            {
                this.printLog("Priority value should be a number");
                return;
            }
            catch (OverflowException ex)
            {
                this.printLog("Priority value is too big");
                return;
            }
            for (int i = 0; i < relation.Priority.Count; i++)
            {
                if (relation.Priority[i].Name == nameCB.Text
                    || relation.Priority[i].Priority == prio)
                {
                    this.priorityTB.Text = null;
                    this.nameCB.Text = null;
                    priorityTB.Focus();
                    this.printLog("Cannot add the same priority or name");
                    return;
                }
            }
            if (prio == 0)
            {
                this.priorityTB.Text = null;
                this.nameCB.Text = null;
                priorityTB.Focus();
                this.printLog("Cannot add zero priority");
                return;
            }
            AddPriority(prio);
        }

        /// <summary>
        /// 우측 attribute panel을 여는 함수
        /// </summary>
        private void attrbPanelOpen()
        {
            // Column 1 of the main grid holds the attribute panel; Auto width shows it at its
            // natural size.
            grid.ColumnDefinitions[1].Width = GridLength.Auto;
        }

        /// <summary>
        /// 우측 attribute panel을 닫는 함수
        /// </summary>
        private void attrbPanelClose()
        {
            // Zero width hides the panel while it stays bound to its last relation.
            grid.ColumnDefinitions[1].Width = new GridLength(0);
        }

        /// <summary>
        /// Relation에 priority를 넣는 함수
        /// </summary>
        /// <param name="priority"></param>
        private void AddPriority(int priority)
        {
            // The relation in the panel decides whether the entry is accepted; the inputs are kept
            // when it refuses.
            Relation relation = attrbPanel.DataContext as Relation;

            if (relation.addPriority(priority, nameCB.Text) == true)
            {
                this.IsSaved = false;
                this.priorityTB.Text = null;
                this.nameCB.Text = null;
                priorityTB.Focus();
            }
        }

        /// <summary>
        /// 커플링 입력을 위해 enter를 누를 경우 호출되는 핸들러입니다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCouplingInput(object sender, KeyEventArgs e)
        {
            // Enter in any coupling input adds the coupling; focus then returns to the source box
            // for the next entry.
            if (IsInPruning) return;
            if (e.Key == Key.Return)
            {
                AddCoupling();
                srcCB.Focus();
            }
        }

        /// <summary>
        /// 커플링 입력을 위해 button을 누를 경우 호출되는 핸들러입니다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCouplingInputClick(object sender, RoutedEventArgs e)
        {
            // After AddCoupling moves focus to the destination box on success, this call moves it
            // on to the source box.
            if (IsInPruning) return;
            AddCoupling();
            srcCB.Focus();
        }

        /// <summary>
        /// Relation에 coupling을 넣는 함수
        /// </summary>
        private void AddCoupling()
        {
            // Adds the coupling from the four combo box texts; on success the tree is marked
            // unsaved and the inputs are emptied.
            Relation relation = attrbPanel.DataContext as Relation;

            // add Coupling method
            if (relation.addCoupling(srcCB.Text, outportCB.Text, dstCB.Text, inportCB.Text) == true)
            {
                this.IsSaved = false;
                this.srcCB.Text = null;
                this.outportCB.Text = null;
                this.dstCB.Text = null;
                this.inportCB.Text = null;
                dstCB.Focus();
            }

        }

        /// <summary>
        /// "EditingEditing" 행 위에서 우클릭하면 발생하는 핸들러입니다.
        /// "Edit Priority"를 클릭하면 호출됩니다.
        /// </summary>
        /// <param name="sender"> 컨텍스트 메뉴 아이템 "Edit Priority"</param>
        /// <param name="e"></param>
        private void OnPriorityRowEditClick(object sender, RoutedEventArgs e)
        {
            // The edit window receives the relation and the row index and edits that entry itself.
            e.Handled = true; // 좌클릭방지
            ContextMenu contextMenu = (sender as MenuItem).Parent as ContextMenu;
            DataGridRow currentRow = contextMenu.PlacementTarget as DataGridRow;
            Relation currentRelation = attrbPanel.DataContext as Relation; 
            CPriority currentPriority = currentRow.DataContext as CPriority;
            PriorityEditWindow priorityEditWindow = new NewSES_Editor_WPF.PriorityEditWindow(currentRelation, currentRow.GetIndex());
            bool? result = priorityEditWindow.ShowDialog();
            if (result == true)
            {
                // On confirmation the relation is told its priorities changed so the grid
                // refreshes.
                currentRelation.priorityModified();
                OnPropertyChanged("Priority");
            }
        }

        /// <summary>
        /// "EditingPrio" 행 위에서 우클릭하면 발생하는 핸들러입니다.
        /// "Delete Priority"를 클릭하면 호출됩니다.
        /// </summary>
        /// <param name="sender"> 컨텍스트 메뉴 아이템 "Delete Priority"</param>
        /// <param name="e"></param>
        private void OnPriorityRowDeleteClick(object sender, RoutedEventArgs e)
        {
            // 좌클릭 방지
            e.Handled = true;
            // The row index is taken as the index into the relation's Priority list.
            ContextMenu contextMenu = (sender as MenuItem).Parent as ContextMenu;
            DataGridRow currentRow = contextMenu.PlacementTarget as DataGridRow;
            Relation currentRelation = attrbPanel.DataContext as Relation;
            currentRelation.Priority.RemoveAt(currentRow.GetIndex());
            currentRelation.priorityModified();
        }

        /// <summary>
        /// "EditingEditing" 행 위에서 우클릭하면 발생하는 핸들러입니다.
        /// "Edit Coupling"를 클릭하면 호출됩니다.
        /// </summary>
        /// <param name="sender"> 컨텍스트 메뉴 아이템 "Edit Coupling"</param>
        /// <param name="e"></param>
        private void OnCouplingRowEditClick(object sender, RoutedEventArgs e)
        {
            // The coupling edit window receives the row's CCoupling object itself rather than an
            // index.
            e.Handled = true; // 좌클릭방지
            ContextMenu contextMenu = (sender as MenuItem).Parent as ContextMenu;
            DataGridRow currentRow = contextMenu.PlacementTarget as DataGridRow;
            Relation currentRelation = attrbPanel.DataContext as Relation;
            CCoupling currentCoupling = currentRow.DataContext as CCoupling;
            CouplingEditWindow couplingEditWindow = new NewSES_Editor_WPF.CouplingEditWindow(currentRelation, currentRow.Item as CCoupling);
            bool? result = couplingEditWindow.ShowDialog();

            if (result == true)
            {
                currentRelation.couplingModified();
                OnPropertyChanged("Coupling");
            }
        }

        /// <summary>
        /// "EditingCoup" 행 위에서 우클릭하면 발생하는 핸들러입니다.
        /// "Delete Coupling"를 클릭하면 호출됩니다.
        /// </summary>
        /// <param name="sender"> 컨텍스트 메뉴 아이템 "Delete Coupling"</param>
        /// <param name="e"></param>
        private void OnCouplingRowDeleteClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            ContextMenu contextMenu = (sender as MenuItem).Parent as ContextMenu;
            DataGridRow currentRow = contextMenu.PlacementTarget as DataGridRow;
            Relation currentRelation = attrbPanel.DataContext as Relation;

            // The coupling is removed by reference to the row's item, then the relation refreshes.
            currentRelation.Coupling.Remove(currentRow.Item as CCoupling);
            currentRelation.couplingModified();
        }

        private void OnAttrbPanelRightClick(object sender, MouseButtonEventArgs e)
        {
        }
        
        private void srcCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A new source clears the chosen outport and loads the ports of the selected entity.
            outportCB.Text = "";
            ComboBox comboBox = sender as ComboBox;
            string item = comboBox.SelectedItem as string;
            couplingPortInfoRefresh(Entity.findEntityByName(item), outportCB);
        }

        private void dstCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A new destination clears the chosen inport and loads the ports of the selected
            // entity.
            inportCB.Text = "";
            ComboBox comboBox = sender as ComboBox;
            string item = comboBox.SelectedItem as string;
            couplingPortInfoRefresh(Entity.findEntityByName(item), inportCB);
        }

        /// <summary>
        /// 파일에 저장된 커플링 정보를 가져와 새롭게 UI를 업데이트
        /// </summary>
        /// <param name="portCB">Its Source or Destination? </param>
        private void couplingPortInfoRefresh(Entity entity, ComboBox portCB)
        {
            // Port lists come from files read by PortInfo; a missing folder or file leaves the box
            // empty and logs which one.
            try
            {
                portCB.ItemsSource = PortInfo.getPortInfo(entity);
            }
            catch (DirectoryNotFoundException)
            {
                portCB.ItemsSource = null;
                this.printLog("Loading Coupling Port Information Failed - Cannot find such directory");
                return;
            }
            catch (FileNotFoundException)
            {
                portCB.ItemsSource = null;
                this.printLog("Loading Coupling Port Information Failed - Cannot find such file");
                return;
            }
        }

        private void ZoomSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Returns while zoomBox is not set yet. The slider value is a percentage of the tree
            // view size, e.g. 150 with TV 800 wide gives zoomBox a width of 1200.
            Slider slider = sender as Slider;
            if (zoomBox == null) return;
            zoomBox.Width = TV.ActualWidth * (slider.Value / 100);
            zoomBox.Height = TV.ActualHeight * (slider.Value / 100);
        }

        private void mainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Choosing Cancel keeps the window open; the tree is not saved on quit.
            if (MessageBox.Show("Do you really want to quit?", "Quit", MessageBoxButton.OKCancel)
                == MessageBoxResult.Cancel)
            {
                e.Cancel = true;
            }
        }

        private void OnShowHideSiblingClick(object sender, RoutedEventArgs e)
        {
            // Toggles sibling display on a multiple relation; the header text, set when the menu
            // opened, decides the action.
            ContextMenu contextMenu = (sender as MenuItem).Parent as ContextMenu;
            MenuItem menuItem = sender as MenuItem;
            if (contextMenu == null)
            {
                MessageBox.Show("MainWindow.xaml.cs : not contextmenu error Line : " + Logging.__LINE__());
                return;
            }
            if (contextMenu.PlacementTarget != null)
            {
                Border currentItem = contextMenu.PlacementTarget as Border;
                Relation rel = currentItem.DataContext as Relation;
                if (rel.Type != RelType.MULTIPLE) return;
                // These strings must match the headers set in ContextMenu_ContextMenuOpening
                // exactly, or neither branch runs.
                if (menuItem.Header as string == "_Show Sibling (S)")
                {
                    rel.showSibling();
                }
                else if (menuItem.Header as string == "_Hide Sibling (H)")
                {
                    rel.hideSibling();
                }
            }
        }

        private void TraverseShowSibling(Entity now)
        {
            // Depth-first walk that shows siblings on each multiple relation. Each child of an
            // entity is treated as a relation, and each grandchild is looked up again by name.
            for (int i = 0; i < now.Children.Count(); i++)
            {
                INode currentChild = now.Children[i];
                Relation tmpRel = currentChild as Relation;
                if (tmpRel.Type == RelType.MULTIPLE)
                {
                    tmpRel.showSibling();
                }
                if (now.Children[i].Children.Count() > 0)
                {
                    for (int j = 0; j < now.Children[i].Children.Count(); j++)
                    {
                        // The lookup by name relies on setName2 keeping names distinct across the
                        // tree.
                        Entity temp = Entity.findEntityByName(now.Children[i].Children[j].getName());
                        TraverseShowSibling(temp);
                    }
                }
            }
        }

        private void TraverseHideSibling(Entity now)
        {
            // Mirror of TraverseShowSibling that hides siblings instead.
            for (int i = 0; i < now.Children.Count(); i++)
            {
                INode currentChild = now.Children[i];
                Relation tmpRel = currentChild as Relation;
                if (tmpRel.Type == RelType.MULTIPLE)
                {
                    tmpRel.hideSibling();
                }
                if (now.Children[i].Children.Count() > 0)
                {
                    for (int j = 0; j < now.Children[i].Children.Count(); j++)
                    {
                        Entity temp = Entity.findEntityByName(now.Children[i].Children[j].getName());
                        TraverseHideSibling(temp);
                    }
                }
            }
        }

        private void OnShowAllSiblingClick(object sender, RoutedEventArgs e)
        {
            // Applies to every multiple relation under the current root.
            TraverseShowSibling(root);
        }

        private void OnHideAllSiblingClick(object sender, RoutedEventArgs e)
        {
            TraverseHideSibling(root);
        }

        /// <summary>
        /// multiple decomposition에서 show/hide sibling을 constructiion해주는 메소드 init allow or denny
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Only relation nodes have a sibling item; entity borders and a border without a menu
            // return early.
            Border tmp = sender as Border;
            Relation relationparent = tmp.DataContext as Relation;
            ContextMenu cm = tmp.ContextMenu;
            if (cm == null) return;
            if (relationparent == null) return;
            MenuItem child = LogicalTreeHelper.FindLogicalNode(cm, "siblingMenu") as MenuItem;
            if (child == null)
            {
                printLog("Logical Tree Helper Couldn't find show/hide sibling menu");
                return;
            }
            // The header offers the opposite of the current state, e.g. a relation with hidden
            // siblings shows "_Show Sibling (S)".
            if (relationparent.HideSibling)
                child.Header = "_Show Sibling (S)";
            else
                child.Header = "_Hide Sibling (H)";

        }

        /// <summary>
        /// 시스템에 돌아가는 이벤트
        /// </summary>
        /// <param name="sender">isFocused 인스턴스</param>
        /// <param name="e">이벤트</param>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Commands bound to this handler are always allowed.
            e.CanExecute = true;
            e.Handled = true;
        }

        /// <summary>
        /// save명령이 동작할 조건을 명시한 command 핸들러입니다.
        /// </summary>
        /// <param name="sender">isFocused 인스턴스</param>
        /// <param name="e">이벤트</param>
        private void CommandBinding_CanExecute_Save(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;

            // Saving is allowed outside pruning, and inside pruning only once the run has
            // finished, so a half-pruned tree is not written.
            if (!IsInPruning){
              e.CanExecute = true;
            }
            else
            {
                if (IsPruningEnd)
                    e.CanExecute = true;
                else
                    e.CanExecute = false;
            }
        }

        /// <summary>
        /// print명령이 동작할 조건을 명시한 command 핸들러입니다.
        /// </summary>
        /// <param name="sender">isFocused 인스턴스</param>
        /// <param name="e">이벤트</param>
        private void CommandBinding_CanExecute_Print(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;

            // Same rule as Save: printing during pruning waits for IsPruningEnd.
            if (!IsInPruning)
            {
                e.CanExecute = true;
            }
            else
            {
                if (IsPruningEnd)
                    e.CanExecute = true;
                else
                    e.CanExecute = false;
            }
        }

        /// <summary>
        /// undo명령이 동작할 조건을 명시한 command 핸들러입니다.
        /// </summary>
        /// <param name="sender">isFocused 인스턴스</param>
        /// <param name="e">이벤트</param>
        private void CommandBinding_CanExecute_Undo(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            // Undo exists only inside pruning, because only pruning commands are pushed onto the
            // stack; with an empty stack CanExecute keeps its default.
            if (!IsInPruning){
                e.CanExecute = false;
            }
            else if (undoStack.Count > 0)
                e.CanExecute = true;
        }


        /// <summary>
        /// redo명령이 동작할 조건을 명시한 command 핸들러입니다.
        /// </summary>
        /// <param name="sender">isFocused 인스턴스</param>
        /// <param name="e">이벤트</param>
        private void CommandBinding_CanExecute_Redo(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            // Same rule as Undo, applied to the redo stack.
            if (!IsInPruning){
                e.CanExecute = false;
            }
            else if (redoStack.Count > 0)
                e.CanExecute = true;
        }

        private void TV_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Reapplies the current slider value so the zoom follows the new size of the tree
            // view.
            ZoomSlider_ValueChanged(ZoomSlider, new RoutedPropertyChangedEventArgs<double>(
                ZoomSlider.Value, ZoomSlider.Value));
        }

        private void AttribPanel_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            DataGridRow currentRow = sender as DataGridRow;
            if (currentRow == null) return;
            ContextMenu cm = currentRow.ContextMenu;
            // Priority and coupling row menus are disabled during pruning and enabled otherwise.
            if(IsInPruning && cm!=null)
            {
                foreach (var item in cm.Items)
                {
                    (item as MenuItem).IsEnabled = false;
                }
            }
            else if(!IsInPruning && cm != null)
            {
                foreach (var item in cm.Items)
                {
                    (item as MenuItem).IsEnabled = true;
                }
            }
        }

        private int Calc_Depth(Entity now, int depth)
        {
            // Returns the deepest entity level below now, counting entity levels only. Example: a
            // root whose one relation has one leaf entity: the leaf returns max(1, 2) = 2, so
            // Calc_Depth(root, 1) gives 2.
            int ret = 1;
            for (int i = 0; i < now.Children.Count(); i++)
            {
                INode entry_node = now.Children[i];
                for (int j = 0; j < entry_node.Children.Count(); j++)
                {
                    Entity next = Entity.findEntityByName(entry_node.Children[j].getName());

                    // 4. 전 깊이 보다 해당 깊이가 클 수 있으니 비교해준다.
                    ret = (ret > Calc_Depth(next, depth + 1)) ? ret : Calc_Depth(next, depth + 1);
                }
            }

            // A leaf returns its own depth, since ret starts at 1 and depth is at least 1.
            return (ret > depth) ? ret : depth;
        }

        private int Calc_Node(Entity now)
        {
            // Counts the entities strictly below now through every relation; relations themselves
            // are not counted.
            int ret = 0;
            for (int i = 0; i < now.Children.Count(); i++)
            {
                INode entry_node = now.Children[i];
                for (int j = 0; j < entry_node.Children.Count(); j++)
                {
                    Entity next = Entity.findEntityByName(entry_node.Children[j].getName());
                    ret++;
                    ret += Calc_Node(next);
                }
            }

            return ret;


        }

        private void btn1Click(object sender, RoutedEventArgs e)
        {
            // The root is passed at depth 1, so a lone root shows "1".
            txtBtn1.BtnTextStr = Calc_Depth(root, 1).ToString();
        }

        private void btn2Click(object sender, RoutedEventArgs e)
        {
            // One is added for the root itself; a root with one relation holding two leaves shows
            // "3".
            txtBtn2.BtnNodeStr = (1 + Calc_Node(root)).ToString();
        }

        private void RefreshClick(object sender, EventArgs e)
        {
            // Clears the log and its counter and puts back the placeholder labels of both buttons.
            TB_Log.Clear();
            ErrorCount = 0;
            txtBtn1.BtnTextStr = "Depth";
            txtBtn2.BtnNodeStr = "Node";
        }

        /// <summary>
        /// 도움말(Help) 버튼에 대한 핸들러입니다. HelpWindow를 엽니다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HelpClick(object sender, RoutedEventArgs e)
        {
            // Shown modally, so the editor waits until help is closed.
            HelpWindow helpWindow = new HelpWindow();
            helpWindow.ShowDialog(); // Modal
        }

        /// <summary>
        /// merge 시 읽어 들이는 노드의 종류
        /// </summary>
        private enum NODETYPE
        {
            /// <summary>
            /// The order matters: DECOMPOSITION is first, so a default NODETYPE value is a
            /// decomposition.
            /// </summary>
            DECOMPOSITION,
            ENTITY,
            SPECIALIZATION,
            MULTIPLEDECOMPOSITION
        }
    }
}
