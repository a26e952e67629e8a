/*
 * Stand-in for the native least-squares linearization library (LSLinLars) that
 * LeastSquareActivity calls through DllImport. Built with gcc by stubs/Stubs.csproj.
 *
 * It keeps the calling convention of that library: an n x 1 array of block-seven readings
 * (emxArray_real_T), the model flag, the weight standard deviation, eight output values for
 * XP0207, a status and a message.
 *
 * The fit: the readings come in job order, one (zero, loaded, zero) triple per test weight,
 * followed by the readings after the last weight. Each triple gives the drift-corrected net
 * reading of its weight. A polynomial of degree min(modelFlag, points - 1) is fitted by least
 * squares to the points (k / points, net_k / mean net) of the weights, k = 1..points, and the
 * coefficients c0..c7 are the eight output values (unused degrees are 0). The status is the
 * root mean square residual of the fit; the message says whether it is within wstd.
 */
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include <math.h>

typedef unsigned char boolean_T;

typedef struct emxArray_real_T
{
    double *data;
    int *size;
    int allocatedSize;
    int numDimensions;
    boolean_T canFreeData;
} emxArray_real_T;

#define OUTPUTS 8
#define MAX_POINTS 64

emxArray_real_T *emxCreate_real_T(int rows, int cols)
{
    emxArray_real_T *array = (emxArray_real_T *)calloc(1, sizeof(emxArray_real_T));
    int count = rows * cols;
    array->numDimensions = 2;
    array->size = (int *)calloc(2, sizeof(int));
    array->size[0] = rows;
    array->size[1] = cols;
    array->allocatedSize = count;
    array->data = (double *)calloc(count > 0 ? count : 1, sizeof(double));
    array->canFreeData = 1;
    return array;
}

void emxDestroyArray_real_T(emxArray_real_T *array)
{
    if (array == NULL)
    {
        return;
    }
    if (array->canFreeData)
    {
        free(array->data);
    }
    free(array->size);
    free(array);
}

/* Solves the (degree + 1) normal equations in place by Gaussian elimination with pivoting. */
static int solve(double a[OUTPUTS][OUTPUTS + 1], int n)
{
    for (int col = 0; col < n; col++)
    {
        int pivot = col;
        for (int row = col + 1; row < n; row++)
        {
            if (fabs(a[row][col]) > fabs(a[pivot][col]))
            {
                pivot = row;
            }
        }
        if (fabs(a[pivot][col]) < 1e-300)
        {
            return 0;
        }
        if (pivot != col)
        {
            for (int k = 0; k <= n; k++)
            {
                double t = a[col][k];
                a[col][k] = a[pivot][k];
                a[pivot][k] = t;
            }
        }
        for (int row = 0; row < n; row++)
        {
            if (row != col)
            {
                double f = a[row][col] / a[col][col];
                for (int k = col; k <= n; k++)
                {
                    a[row][k] -= f * a[col][k];
                }
            }
        }
    }
    for (int row = 0; row < n; row++)
    {
        a[row][n] /= a[row][row];
    }
    return 1;
}

static void set_message(char *msg, int *msg_size, const char *text)
{
    int length = (int)strlen(text);
    if (length > 99)
    {
        length = 99;
    }
    if (msg != NULL)
    {
        memcpy(msg, text, (size_t)length);
        msg[length] = '\0';
    }
    if (msg_size != NULL)
    {
        msg_size[0] = 1;
        msg_size[1] = length;
    }
}

void LSLinLarsMsg(const emxArray_real_T *win, double modelFlag, double wstd, double xp0207[OUTPUTS],
                  double *status, char *msg, int msg_size[2])
{
    double x[MAX_POINTS], y[MAX_POINTS];
    int count = 0;

    for (int i = 0; i < OUTPUTS; i++)
    {
        xp0207[i] = 0.0;
    }
    *status = -1.0;

    int n = (win != NULL && win->size != NULL) ? win->size[0] * win->size[1] : 0;
    for (int i = 0; i + 2 < n && count < MAX_POINTS; i += 3)
    {
        y[count++] = win->data[i + 1] - (win->data[i] + win->data[i + 2]) / 2.0;
    }
    if (count < 2)
    {
        set_message(msg, msg_size, "Too few readings for a fit");
        return;
    }

    double mean = 0.0;
    for (int k = 0; k < count; k++)
    {
        mean += y[k];
    }
    mean /= count;
    if (fabs(mean) < 1e-300)
    {
        set_message(msg, msg_size, "The test weights gave no load");
        return;
    }
    for (int k = 0; k < count; k++)
    {
        x[k] = (double)(k + 1) / count;
        y[k] /= mean;
    }

    int degree = (int)modelFlag;
    if (degree > count - 1)
    {
        degree = count - 1;
    }
    if (degree > OUTPUTS - 1)
    {
        degree = OUTPUTS - 1;
    }
    if (degree < 0)
    {
        degree = 0;
    }

    double a[OUTPUTS][OUTPUTS + 1];
    memset(a, 0, sizeof(a));
    for (int k = 0; k < count; k++)
    {
        double powers[2 * OUTPUTS];
        powers[0] = 1.0;
        for (int p = 1; p <= 2 * degree; p++)
        {
            powers[p] = powers[p - 1] * x[k];
        }
        for (int row = 0; row <= degree; row++)
        {
            for (int col = 0; col <= degree; col++)
            {
                a[row][col] += powers[row + col];
            }
            a[row][degree + 1] += powers[row] * y[k];
        }
    }
    if (!solve(a, degree + 1))
    {
        set_message(msg, msg_size, "The readings give no unique fit");
        return;
    }

    double squares = 0.0;
    for (int k = 0; k < count; k++)
    {
        double fit = 0.0, power = 1.0;
        for (int p = 0; p <= degree; p++)
        {
            fit += a[p][degree + 1] * power;
            power *= x[k];
        }
        squares += (y[k] - fit) * (y[k] - fit);
    }
    for (int p = 0; p <= degree; p++)
    {
        xp0207[p] = a[p][degree + 1];
    }
    *status = sqrt(squares / count);

    char text[100];
    snprintf(text, sizeof(text), "%s (rms %.3g, %d points, degree %d)",
             *status <= wstd ? "Fit within tolerance" : "Fit above tolerance", *status, count, degree);
    set_message(msg, msg_size, text);
}
