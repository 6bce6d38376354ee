/*
 * Builds terrain heights in two independent ways. Generate fills a wrapping width-by-height grid
 * of doubles: it seeds points every featuresize cells with a diagonal gradient, refines them with
 * diamond-square passes at halving step sizes and amplitudes, then lifts negative and zero values;
 * DataArray exposes the grid. sample and setSample carry the wrap rule shared by every pass.
 * GenerateLevelData instead returns four layers of random noise smoothed by running averages over
 * random rectangles, and uses none of the grid state.
 */
using System;
using UnityEngine;

public class TerrainMap : MonoBehaviour {
    int width, height;
    double[] values;

    public double[] DataArray
    {
        get { return values; }
    }

    /// <summary>
    /// Masking with size minus one wraps coordinates only for power-of-two sizes; with width 8, x =
    /// -2 gives -2 &amp; 7 = 6, so edge neighbours come from the opposite side.
    /// </summary>
    double sample(int x, int y) {
        return values[(x & (width - 1)) + (y & (height - 1)) * width];
    }

    void setSample(int x, int y, double value) {
        values[(x & (width - 1)) + (y & (height - 1)) * width] = value;
    }

    /// <summary>
    /// Sets the centre of a square to the mean of its four corners, each half a step away, plus an
    /// offset.
    /// </summary>
    void sampleSquare(int x, int y, int size, double value) {
        int hs = size / 2;

        // a     b 
        //
        //    x
        //
        // c     d

        double a = sample(x - hs, y - hs);
        double b = sample(x + hs, y - hs);
        double c = sample(x - hs, y + hs);
        double d = sample(x + hs, y + hs);

        setSample(x, y, ((a + b + c + d) / 4.0) + value);
    }

    /// <summary>
    /// Sets a point to the mean of its four edge neighbours half a step away, plus an offset.
    /// </summary>
    void sampleDiamond(int x, int y, int size, double value) {
        int hs = size / 2;

        // c
        // 
        //a x b
        //
        // d

        double a = sample(x - hs, y);
        double b = sample(x + hs, y);
        double c = sample(x, y - hs);
        double d = sample(x, y + hs);

        setSample(x, y, ((a + b + c + d) / 4.0) + value);
    }

    void DiamondSquare(float LevelNumber, int stepsize, double scale) {
        int halfstep = stepsize / 2;

        // x , y, size, value

        for (int y = halfstep; y < height + halfstep; y += stepsize) {
            for (int x = halfstep; x < width + halfstep; x += stepsize) {
                sampleSquare(x, y, stepsize, (Convert.ToSingle(x) / Convert.ToSingle(width) * 10.0f / 2f) + (Convert.ToSingle(y) / Convert.ToSingle(height) * 10.0f / 2f) * Convert.ToSingle(scale) * (Convert.ToSingle(LevelNumber) / 100f));
            }
        }

        // Fills the midpoints of the top and left edges of each square; the squares' centres must
        // already be set by the loop above.
        for (int y = 0; y < height; y += stepsize) {
            for (int x = 0; x < width; x += stepsize) {
                sampleDiamond(x + halfstep, y, stepsize, (Convert.ToSingle(x) / Convert.ToSingle(width) * 10f) * Convert.ToSingle(scale) * (Convert.ToSingle(LevelNumber) / 100f));
                sampleDiamond(x, y + halfstep, stepsize, (Convert.ToSingle(y) / Convert.ToSingle(height) * 10f) * Convert.ToSingle(scale) * (Convert.ToSingle(LevelNumber) / 100f));
            }
        }
    }

    public void Generate(int LevelNumber, float mapwidth, float mapheight, double scale, int samplesize, int featuresize) {
        width = (int)mapwidth;
        height = (int)mapheight;
        values = new double[width * height];

        // set distinct values at feature sizing steps

        for (int y = 0; y < height; y += featuresize) {
            for (int x = 0; x < width; x += featuresize) {
                setSample(x, y, (Convert.ToSingle(-x) / Convert.ToSingle(width) * 10f / 2f) + (Convert.ToSingle(y) / Convert.ToSingle(height) * 10f / 2f));
            }
        }

        // total size of step increments

        while (samplesize > 1) {
            DiamondSquare(LevelNumber, samplesize, scale);
            samplesize /= 2;
            scale /= 2.0;
        }

        //handle height of of wall bounds 
        for (int i = 0; i <= values.GetUpperBound(0); i++) {
            if (values[i] < 0.0) {
                values[i] = Math.Abs(values[i]);
            }
            if (values[i] == 0.0) {
                values[i] = 0.1;
            }
        }
    }

    public float[,,] GenerateLevelData(int height, int width, int levelNumber) {
        System.Random rand = new System.Random();
        float data = 1f;
        float mainNoise = 0f;
        float average = 0f;
        int x, x2, y, y2, iterations;
        int c = 0;
        int totalCells = 0;
        float[,,] worldData = new float[4, width, height]; //width, height

        for (int w = 0; w < 4; w++) {
            average = 0f;

            for (int x1 = 0; x1 < width; x1++)
            {
                average = 0f;
                for (int y1 = 0; y1 < height; y1++)
                {
                    // The upper bound of Next is exclusive, so level 25 gives Next(1, 8) and
                    // values 1 to 7.
                    mainNoise = rand.Next(1, 5 + Mathf.CeilToInt(Convert.ToSingle(levelNumber) / 10f));
                    average += mainNoise;
                    worldData[w, x1, y1] = mainNoise;
                    data = mainNoise;
                }
            }
         
            iterations = rand.Next(5, width + height);
            for (int j = 0; j < iterations; j++)
            {
                // x2 and y2 start at x and y, so each rectangle is at least one cell and never
                // reaches the last row or column.
                x = rand.Next(0, width - 1);
                x2 = rand.Next(x, width - 1);
                y = rand.Next(0, height - 1);
                y2 = rand.Next(y, height - 1);
                average = 0f;
                totalCells = 0;

                for (int k = x; k <= x2; k++) {
                    for (int l = y; l <= y2; l++) {
                        totalCells++;
                        // The cell's value is read before it is overwritten, so the average uses
                        // values as they stood before this rectangle was visited. Each cell
                        // becomes the mean of itself and every cell visited before it in the
                        // rectangle, column by column; values 2, 4, 6 become 2, 3, 4.
                        mainNoise = worldData[w, k, l];
                        average += mainNoise;
                        worldData[w, k, l] = (average / Convert.ToSingle(totalCells));
                    }
                }
            }
        }
        return worldData;
    }
}
