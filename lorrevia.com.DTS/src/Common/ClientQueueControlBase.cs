/*
 * Runs a multi-threaded transfer as a bounded producer-consumer pipeline. Exec loads pieces into a
 * queue on the calling thread through the derived LoadQueue and EndQueue. Meanwhile, worker
 * threads made by CreateQueueWorker take instances off the queue, and a separate thread sends a
 * heartbeat every five seconds. The queue object is also the monitor lock for the byte count, the
 * load-completed flag and the abort state; Enqueue, SubtractCurrentQueueDataLength, doSetAbort and
 * the load-completed step each pulse all waiters. Any exception in loading, a worker or a
 * heartbeat, or an abort reply from the heartbeat, sets Abort and wakes every blocked thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// キュー制御の継承要求クラス
    /// ピースをキューに積み、ワーカーが S3 アクセスを行い、状態通知を一定間隔で行う
    /// </summary>
    public abstract class ClientQueueControlBase : DTSWriteMessageBase
    {
        /// <summary>
        /// 状態通知の間隔 (ミリ秒)
        /// </summary>
        protected const int c_HeartBeatIntervalMilliseconds = 5000;

        /// <summary>
        /// Also used as the lock and Monitor object that guards m_CurrentQueueDataLength,
        /// m_LoadCompleted, Abort and AbortComments.
        /// </summary>
        private readonly Queue<ClientQueueInstanceBase> m_Queue = new Queue<ClientQueueInstanceBase>();
        /// <summary>
        /// Bytes counted against TransportInfo.MaximumQueueDataLength. It grows in Enqueue and
        /// shrinks only through SubtractCurrentQueueDataLength, not on dequeue, so an instance
        /// still being written keeps its room reserved.
        /// </summary>
        private long m_CurrentQueueDataLength;
        /// <summary>
        /// Set once loading ends, whether it succeeded or not; it lets doDequeue return null for an
        /// empty queue instead of waiting forever.
        /// </summary>
        private bool m_LoadCompleted;
        /// <summary>
        /// Signalled on abort or at the end of Exec; it ends the heartbeat thread's wait.
        /// </summary>
        private readonly ManualResetEvent m_Stopped = new ManualResetEvent(false);

        /// <summary>
        /// 転送制御情報
        /// </summary>
        public TransportInfo TransportInfo { get; private set; }
        /// <summary>
        /// クライアントの設定
        /// </summary>
        public INIClientBase INIClient { get; private set; }
        /// <summary>
        /// ストレージアクセス情報
        /// </summary>
        public StorageAccessInfo StorageAccessInfo { get; private set; }
        /// <summary>
        /// キーファイルのヘッダ
        /// </summary>
        public KeyHead KeyHead { get; private set; }
        /// <summary>
        /// 中断したか
        /// </summary>
        public bool Abort { get; private set; }
        /// <summary>
        /// 中断のコメント
        /// </summary>
        public string AbortComments { get; private set; }
        /// <summary>
        /// キャンセルしたか
        /// </summary>
        public bool Cancel { get; private set; }
        /// <summary>
        /// キャンセルのコメント
        /// </summary>
        public string CancelComments { get; private set; }
        /// <summary>
        /// 停止要求中 (中断またはキャンセル)
        /// </summary>
        public bool StopRequest
        {
            get { return Abort || Cancel; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        protected ClientQueueControlBase(TransportInfo inTransportInfo, INIClientBase inINIClient, StorageAccessInfo inStorageAccessInfo, KeyHead inKeyHead)
        {
            TransportInfo = inTransportInfo;
            INIClient = inINIClient;
            StorageAccessInfo = inStorageAccessInfo;
            KeyHead = inKeyHead;
            AddRelease(m_Stopped.Dispose);
        }

        /// <summary>
        /// ピースをキューに積む (ピース番号順に呼ばれる)
        /// </summary>
        public abstract void LoadQueue(int inPieceNumber);
        /// <summary>
        /// 最後のピースの後に呼ばれる
        /// </summary>
        public abstract void EndQueue();
        /// <summary>
        /// ワーカーの生成
        /// </summary>
        public abstract ClientQueueWorkerBase CreateQueueWorker();
        /// <summary>
        /// 状態通知の生成
        /// </summary>
        public abstract ClientHeartBeatBase CreateHeartBeat();

        /// <summary>
        /// 中断とし、他のスレッドを止める
        /// </summary>
        private void doSetAbort(string inComments)
        {
            lock (m_Queue)
            {
                // Only the first abort's comment is kept; later failures from other threads don't
                // overwrite it.
                if (!Abort)
                {
                    Abort = true;
                    AbortComments = inComments;
                }
                // Wakes producers blocked in Enqueue and workers blocked in doDequeue, so they see
                // StopRequest and give up.
                Monitor.PulseAll(m_Queue);
            }
            // Set outside the lock; it ends the heartbeat thread's wait at once instead of after
            // the next interval.
            m_Stopped.Set();
        }

        /// <summary>
        /// キューに積む。キューのデータが上限を超える間は待つ (空のキューには必ず積める)
        /// </summary>
        protected void Enqueue(ClientQueueInstanceBase inClientQueueInstance)
        {
            lock (m_Queue)
            {
                // The m_CurrentQueueDataLength > 0 test lets an instance larger than the limit in
                // when nothing is queued. Example with a 64 MB limit: at 40 MB queued, a 30 MB
                // instance waits until subtractions bring the total to 34 MB or less, while at 0
                // MB a 100 MB instance goes straight in. A stop request ends the wait, and the
                // instance is still enqueued.
                while (!StopRequest && m_CurrentQueueDataLength > 0
                    && m_CurrentQueueDataLength + inClientQueueInstance.EnqueueDataLength > TransportInfo.MaximumQueueDataLength)
                {
                    Monitor.Wait(m_Queue);
                }
                m_CurrentQueueDataLength += inClientQueueInstance.EnqueueDataLength;
                m_Queue.Enqueue(inClientQueueInstance);
                // Wakes workers waiting in doDequeue for an item.
                Monitor.PulseAll(m_Queue);
            }
        }

        /// <summary>
        /// 書き終えたデータをキューの上限から外す
        /// </summary>
        public void SubtractCurrentQueueDataLength(long inLength)
        {
            lock (m_Queue)
            {
                m_CurrentQueueDataLength -= inLength;
                // Wakes any producer waiting in Enqueue for room.
                Monitor.PulseAll(m_Queue);
            }
        }

        /// <summary>
        /// キューから取り出す。積み終わって空なら null
        /// </summary>
        private ClientQueueInstanceBase doDequeue()
        {
            lock (m_Queue)
            {
                // Waits while nothing is queued and loading is still going; the wait ends on a new
                // item, the end of loading, or a stop.
                while (m_Queue.Count == 0 && !m_LoadCompleted && !StopRequest)
                {
                    Monitor.Wait(m_Queue);
                }
                // On a stop, queued instances are left untaken; the worker gets null and leaves
                // its loop.
                if (StopRequest || m_Queue.Count == 0)
                {
                    return null;
                }
                return m_Queue.Dequeue();
            }
        }

        /// <summary>
        /// 実行: すべて書き終えるか、中断されるまで戻らない
        /// </summary>
        /// <param name="inThreadName">スレッド名</param>
        public void Exec(string inThreadName)
        {
            // The first heartbeat goes before any transfer, so an abort already asked for stops the run at once.
            doHeartBeat();
            Thread heartBeatThread = new Thread(() =>
            {
                // WaitOne returns false on each 5000 ms timeout, so a heartbeat runs every
                // interval; it returns true once m_Stopped is set, and the thread ends.
                while (!m_Stopped.WaitOne(c_HeartBeatIntervalMilliseconds))
                {
                    doHeartBeat();
                }
            });
            heartBeatThread.Start();

            List<Thread> workerThreads = new List<Thread>();
            // If the first heartbeat already caused an abort, no workers are started.
            for (int i = 0; i < TransportInfo.WorkerThreadCount && !StopRequest; i++)
            {
                ClientQueueWorkerBase worker = CreateQueueWorker();
                // This must be set before the worker runs, because the setter builds the worker's
                // own S3 client.
                worker.ClientQueueControl = this;
                Thread workerThread = new Thread(() => doWork(worker));
                workerThread.Start();
                workerThreads.Add(workerThread);
            }

            try
            {
                // Pieces are loaded in order from 0 to PieceCount-1; a stop ends loading early,
                // but EndQueue still runs unless an exception was thrown.
                for (int pieceNumber = 0; pieceNumber < KeyHead.PieceCount && !StopRequest; pieceNumber++)
                {
                    LoadQueue(pieceNumber);
                }
                EndQueue();
            }
            catch (Exception exception)
            {
                // A loading failure aborts the whole run, which also stops the workers and the
                // heartbeats.
                WriteErrorExceptionMessage(inThreadName, "LoadQueue", exception);
                doSetAbort(exception.Message);
            }
            lock (m_Queue)
            {
                // Set even after a failure, so idle workers wake, find an empty queue and return.
                m_LoadCompleted = true;
                Monitor.PulseAll(m_Queue);
            }

            // Workers are joined first, so m_Stopped is signalled only after the last write or an
            // abort; the heartbeat thread is joined after that.
            foreach (Thread workerThread in workerThreads)
            {
                workerThread.Join();
            }
            m_Stopped.Set();
            heartBeatThread.Join();
        }

        /// <summary>
        /// ワーカースレッド: 取り出した順に S3 アクセスと後処理を行う
        /// </summary>
        private void doWork(ClientQueueWorkerBase inWorker)
        {
            try
            {
                ClientQueueInstanceBase instance;
                // A null from doDequeue means loading ended with an empty queue or a stop was
                // requested.
                while ((instance = doDequeue()) != null)
                {
                    // For each instance, the three steps run in this order on the same worker.
                    inWorker.CallS3_1st(instance);
                    inWorker.CallS3_2nd(instance);
                    inWorker.AfterS3(instance);
                }
            }
            catch (Exception exception)
            {
                // Any exception ends this worker and aborts the others through doSetAbort.
                WriteErrorExceptionMessage(inWorker.MethodName, "Worker", exception);
                doSetAbort(exception.Message);
            }
        }

        /// <summary>
        /// 状態通知: 中断要求または失敗で中断とする
        /// </summary>
        private void doHeartBeat()
        {
            try
            {
                // A new heartbeat object is made for each call through CreateHeartBeat.
                if (CreateHeartBeat().CallAPI_HeartBeat() == HeartBeatResult.Abort)
                {
                    doSetAbort("Abort Requested (HeartBeat)");
                }
            }
            catch (Exception exception)
            {
                // A failed heartbeat call is treated like an abort request.
                WriteErrorExceptionMessage("HeartBeat", "HeartBeat", exception);
                doSetAbort(exception.Message);
            }
        }
    }
}
