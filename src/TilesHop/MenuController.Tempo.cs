namespace TilesHop
{
    public partial class MenuController
    {
        /// <summary>
        /// Estimates the tempo of decoded audio in beats per minute. The interleaved samples are mixed
        /// to mono and turned into a loudness envelope over ~10 ms windows; the rises of that envelope
        /// (onsets) are autocorrelated over the lags of 60..200 BPM and the strongest lag wins.
        /// Returns 120 when the audio is silent or too short to tell.
        /// </summary>
        private static int DetectBpm(float[] samples, int channels, int frequency)
        {
            const int fallbackBpm = 120;
            if (samples == null || channels <= 0 || frequency <= 0)
                return fallbackBpm;

            // Lags are counted in ~10 ms windows; 200..60 BPM is a beat every 0.3..1.0 s.
            int hop = System.Math.Max(1, frequency / 100);
            int frames = samples.Length / channels / hop;
            double hopSeconds = (double)hop / frequency;
            int minLag = System.Math.Max(3, (int)(0.3 / hopSeconds));
            int maxLag = (int)System.Math.Ceiling(1.0 / hopSeconds);
            if (frames < maxLag * 2)
                return fallbackBpm;

            // Onset curve: rise of the RMS loudness of the mono mix from one window to the next.
            var onset = new float[frames];
            double previous = 0, mean = 0;
            for (int f = 0, index = 0; f < frames; f++)
            {
                double sum = 0;
                for (int i = 0; i < hop; i++, index += channels)
                {
                    float mono = 0f;
                    for (int ch = 0; ch < channels; ch++)
                        mono += samples[index + ch];
                    sum += mono * mono;
                }
                double rms = System.Math.Sqrt(sum / hop) / channels;
                onset[f] = f > 0 ? (float)System.Math.Max(0, rms - previous) : 0f;
                previous = rms;
                mean += onset[f] / (double)frames;
            }
            if (mean < 1e-6)
                return fallbackBpm;

            // Autocorrelation of the onset curve around its mean, two lags past each end of the range.
            var raw = new double[maxLag + 3];
            for (int lag = minLag - 2; lag <= maxLag + 2; lag++)
                for (int f = lag; f < frames; f++)
                    raw[lag] += (onset[f] - mean) * (onset[f - lag] - mean);

            // Score each lag with two on either side, so a beat that falls between windows counts whole.
            var score = new double[maxLag + 1];
            double best = 0;
            for (int lag = minLag; lag <= maxLag; lag++)
            {
                score[lag] = raw[lag - 2] + raw[lag - 1] + raw[lag] + raw[lag + 1] + raw[lag + 2];
                best = System.Math.Max(best, score[lag]);
            }
            if (best <= 0)
                return fallbackBpm;

            // A pulse repeats at every multiple of its period, so take the shortest lag that scores
            // nearly as well as the best one (180 BPM rather than 90), then climb to its peak.
            int bestLag = minLag;
            while (score[bestLag] < 0.9 * best)
                bestLag++;
            while (bestLag < maxLag && score[bestLag + 1] > score[bestLag])
                bestLag++;

            // The period lies between whole windows: take the centre of mass of the lags around the peak.
            double weight = 0, weightedLag = 0;
            for (int k = bestLag - 2; k <= bestLag + 2; k++)
            {
                weight += System.Math.Max(0, raw[k]);
                weightedLag += System.Math.Max(0, raw[k]) * k;
            }
            double bpm = 60.0 / (weightedLag / weight * hopSeconds);
            return (int)System.Math.Round(System.Math.Min(200, System.Math.Max(60, bpm)));
        }
    }
}
