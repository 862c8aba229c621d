using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Reflection;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Autofac.Builder;
using Microsoft.Office.Interop.Excel;
using Moq;
using Talbevia.NX.Interop;
using Talbevia.NX.Tools;
using Talbevia.NX.Tools.Communication;
using Talbevia.Reports.Core;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;
using Talbevia.Reports.ExcelInterop.Tests.TestUtils;

namespace Talbevia.NX.Tests
{
    /// <summary>
    /// The NX add-in's host for tests: the container from AddIn.InitContainer with the host seams
    /// replaced (Excel's main thread, on which Excel-DNA runs queued macros; the Excel application
    /// mock), started as AutoOpen starts it after its WPF first line.
    /// </summary>
    public sealed class NxHostForTests : IGetMainThreadId, IDangerousRunInMacroContext, IDangerousRunOnMainThread, IDisposable
    {
        private readonly BlockingCollection<Action> _mainThreadQueue = new();
        private readonly Thread _mainThread;
        private readonly List<string> _openedWorkbookNames = new();

        public NxHostForTests(Action<ContainerBuilder>? onBeforeBuild = null)
        {
            _mainThread = new Thread(() =>
            {
                foreach (var action in _mainThreadQueue.GetConsumingEnumerable())
                {
                    try { action(); } catch (Exception) { /* Excel's main thread outlives a failed macro */ }
                }
            }) { IsBackground = true };
            _mainThread.Start();

            AddIn.InitContainer(builder =>
            {
                ContainerForTests.DropShowDialogService(builder);
                builder.RegisterInstance(this).As<IGetMainThreadId, IDangerousRunInMacroContext, IDangerousRunOnMainThread>().ExternallyOwned();
                // The dialogs: message boxes are recorded; the progress dialog runs its worker directly.
                builder.RegisterInstance(MessageBoxes.Object).As<IMessageBoxService>();
                builder.RegisterInstance(ContainerForTests.DirectLongRunningProcessStarter());
                onBeforeBuild?.Invoke(builder);
            });
        }

        public Mock<Application> Application { get; } = new() { DefaultValue = DefaultValue.Mock };

        public Mock<IMessageBoxService> MessageBoxes { get; } = new();

        public AppEventsSink? Events { get; private set; }

        public int MainThreadId => _mainThread.ManagedThreadId;

        public void BeginInvoke(Action action) => _mainThreadQueue.Add(action);

        public static T Resolve<T>() => ServiceLocator.Container.Resolve<T>();

        public Task<T> OnMainThread<T>(Func<T> function)
        {
            var result = new TaskCompletionSource<T>();
            BeginInvoke(() =>
            {
                try { result.SetResult(function()); } catch (Exception e) { result.SetException(e); }
            });
            return result.Task;
        }

        public Task OnMainThread(Action action) => OnMainThread(() => { action(); return true; });

        /// <summary>AutoOpen's steps after InitContainer, on the main thread, in its order.</summary>
        public Task StartAsInAutoOpen() => OnMainThread(() =>
        {
            Resolve<IGetExcelApplication>().Application = Application.Object;
            CallAddInStep("EnsureReasonableRtdThrottleInterval");
            CallAddInStep("BootstrapServices");
            Resolve<IEmbeddedWebSocketServer>().Start();
            IConnectionPoint connectionPoint = Mock.Of<IConnectionPoint>();
            var connectionPoints = new Mock<IConnectionPointContainer>();
            connectionPoints.Setup(x => x.FindConnectionPoint(ref It.Ref<Guid>.IsAny, out connectionPoint));
            Events = new AppEventsSink(connectionPoints.Object);
        });

        /// <summary>An open workbook as Excel shows it: found by name, carrying its id name.</summary>
        public Mock<Workbook> OpenWorkbook(string name)
        {
            var workbook = new Mock<Workbook> { DefaultValue = DefaultValue.Mock };
            workbook.SetupGet(x => x.Name).Returns(name);
            workbook.SetupGet(x => x.Application).Returns(Application.Object);
            var id = Mock.Of<Name>(x => x.Name == "TalbeviaWorkbookId" && x.Comment == Guid.NewGuid().ToString());
            workbook.Setup(x => x.Names.GetEnumerator()).Returns(() => new[] { id }.GetEnumerator());
            SetWorkbookName(workbook, name);
            return workbook;
        }

        /// <summary>
        /// The workbook opened (AutoOpen's replay of the open event, awaited to its end) and its
        /// socket connected by the peer, past the tools version.
        /// </summary>
        public async Task<PeerSocketForTests> OpenAndConnect(NxPeerForTests peer, Mock<Workbook> workbook)
        {
            var opening = await OnMainThread(() => AppEventsSink.HandleWorkbookOpenAsync(workbook.Object.Name));
            var socket = peer.Connect(workbook.Object.Name);
            await socket.ReceiveAsync();
            await opening;
            return socket;
        }

        public void SetWorkbookName(Mock<Workbook> workbook, string name)
        {
            workbook.SetupGet(x => x.Name).Returns(name);
            Application.Setup(x => x.Workbooks[name]).Returns(workbook.Object);
            _openedWorkbookNames.Add(name);
        }

        public static async Task Eventually(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
                await Task.Delay(50);
            if (!condition())
                throw new TimeoutException("The condition did not come true within 10 s.");
        }

        private static void CallAddInStep(string name) =>
            typeof(AddIn).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null);

        public void Dispose()
        {
            // Ends the workbooks' request loops, which hold on to this container's services.
            _openedWorkbookNames.ForEach(name => Resolve<IPerWorkbookInteropBackend>().StopIfNeeded(name));
            Events?.Dispose();
            // Services that hold Excel's events let go of them on the main thread.
            OnMainThread(() => ServiceLocator.Container.DisposeAsync().AsTask().Wait()).Wait();
            ServiceLocator.Container = null;
            _mainThreadQueue.CompleteAdding();
        }
    }

    /// <summary>
    /// The NX web peer at the socket seam (Mono's HttpListener can't accept a WebSocket): the
    /// listener hands the server a WorkbookSocket over the peer's end of a connection.
    /// </summary>
    public sealed class NxPeerForTests : IWorkbookSocketListener
    {
        private readonly AsyncQueueForTests<IWorkbookSocket> _connecting = new();

        public bool IsListening { get; private set; }

        public void Start() => IsListening = true;

        public void Stop() => IsListening = false;

        public Task<IWorkbookSocket> AcceptWorkbookSocketAsync() => _connecting.TakeAsync(Timeout.InfiniteTimeSpan);

        public PeerSocketForTests Connect(string workbookName)
        {
            var socket = new PeerSocketForTests();
            _connecting.Add(new WorkbookSocket(workbookName, socket, WebSocketMessageType.Text));
            return socket;
        }
    }

    /// <summary>The peer's end: what it sends is JSON text, what the add-in sends is read back.</summary>
    public sealed class PeerSocketForTests : WebSocket
    {
        private readonly AsyncQueueForTests<string> _toAddIn = new();
        private readonly AsyncQueueForTests<string> _fromAddIn = new();
        private readonly CancellationTokenSource _closed = new();
        private WebSocketState _state = WebSocketState.Open;

        public void Send(string json) => _toAddIn.Add(json);

        public Task<string> ReceiveAsync() => _fromAddIn.TakeAsync(TimeSpan.FromSeconds(10));

        /// <summary>True when nothing came from the add-in within the time.</summary>
        public async Task<bool> ReceivesNothingWithin(TimeSpan time)
        {
            try { await _fromAddIn.TakeAsync(time); return false; } catch (TimeoutException) { return true; }
        }

        public override WebSocketState State => _state;
        public override WebSocketCloseStatus? CloseStatus => null;
        public override string? CloseStatusDescription => null;
        public override string SubProtocol => "interop-protocol-v1";

        public override async Task<WebSocketReceiveResult> ReceiveAsync(ArraySegment<byte> buffer, CancellationToken cancellationToken)
        {
            using var both = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, _closed.Token);
            var bytes = Encoding.UTF8.GetBytes(await _toAddIn.TakeAsync(Timeout.InfiniteTimeSpan, both.Token));
            Array.Copy(bytes, 0, buffer.Array!, buffer.Offset, bytes.Length);
            return new WebSocketReceiveResult(bytes.Length, WebSocketMessageType.Text, true);
        }

        public override Task SendAsync(ArraySegment<byte> buffer, WebSocketMessageType messageType, bool endOfMessage, CancellationToken cancellationToken)
        {
            _fromAddIn.Add(Encoding.UTF8.GetString(buffer.Array!, buffer.Offset, buffer.Count));
            return Task.CompletedTask;
        }

        public override Task CloseAsync(WebSocketCloseStatus closeStatus, string statusDescription, CancellationToken cancellationToken)
        {
            Abort();
            return Task.CompletedTask;
        }

        public override Task CloseOutputAsync(WebSocketCloseStatus closeStatus, string statusDescription, CancellationToken cancellationToken) =>
            CloseAsync(closeStatus, statusDescription, cancellationToken);

        public override void Abort()
        {
            _state = WebSocketState.Closed;
            _closed.Cancel();
        }

        public override void Dispose() => Abort();
    }

    public sealed class AsyncQueueForTests<T>
    {
        private readonly ConcurrentQueue<T> _items = new();
        private readonly SemaphoreSlim _count = new(0);

        public void Add(T item)
        {
            _items.Enqueue(item);
            _count.Release();
        }

        public async Task<T> TakeAsync(TimeSpan timeout, CancellationToken token = default)
        {
            if (!await _count.WaitAsync(timeout, token))
                throw new TimeoutException();
            _items.TryDequeue(out var item);
            return item;
        }
    }
}
