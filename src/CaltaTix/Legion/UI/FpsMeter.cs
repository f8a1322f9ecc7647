/*
 * Counts frames over a measuring window of _measurePeriod seconds. Once the window is full, it
 * writes the frame rate, Photon ping and allocated versus reserved memory into a UI Text, tinted
 * by frame-rate band. Update accumulates frames and elapsed time. FlushMeasurement formats the
 * line and resets both counters for the next window.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CaltaTix.Legion.UI
{
    public class FpsMeter : MonoBehaviour
    {
        public Text _textField;
        public Color _goodFps = Color.green;
        public Color _averageFps = Color.yellow;
        public Color _badFps = Color.red;
        public float _measurePeriod = 0.5f;

        private float _measuredTime; 
        private int _frames;

        private void Awake()
        {
            Destroy(gameObject);
        }

        void Update()
        {
            this._frames++;
            this._measuredTime += Time.deltaTime;
            if (this._measuredTime >= this._measurePeriod)
            {
                FlushMeasurement();
            }
        }

        private void FlushMeasurement()
        {
            uint memMega = UnityEngine.Profiler.GetTotalAllocatedMemory();
            uint memMegaTotal = UnityEngine.Profiler.GetTotalReservedMemory();
            // Byte counts become whole mebibytes by integer division, so anything under 1 MiB
            // shows as 0.
            memMega = memMega / (1024 * 1024);
            memMegaTotal = memMegaTotal / (1024 * 1024);
            // Frames divided by the elapsed seconds: 31 frames over 0.52 s give about 59.6 fps.
            float fps = (1 / this._measuredTime) * this._frames;
            this._textField.color = this.GetColorOfFps(fps);
            this._textField.text = string.Format("fps {0:0.0}, ping {1} ms, {2} / {3} Mb\r\n{4}", fps, PhotonNetwork.GetPing(), memMega, memMegaTotal, PhotonNetwork.networkingPeer.IsSimulationEnabled ? "<color=red><size=40>Warning: simulation lags enabled</size></color>" : string.Empty);

            this._measuredTime = 0;
            this._frames = 0;
        }

        private Color GetColorOfFps(float fps)
        {
            // Strictly above 45 is good and above 26 up to 45 is average, so exactly 45 counts as
            // average and exactly 26 as bad.
            if (fps > 45)
            {
                return this._goodFps;
            }
            else if (fps > 26)
            {
                return this._averageFps;
            }
            else
            {
                return this._badFps;
            }
        }
    }
}
