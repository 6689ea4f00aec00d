using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal partial class Module1 {
    internal static short TOConvAPIErrorToOpenError(int a_lWinError, int a_blRegistryOper)

    {
        switch (a_lWinError)
        {
        case 0:
            return 0;
        case 2:
            short s = -160;
            if (a_blRegistryOper == 0)
            {
                s = -1;
            }
            return s;
        case 3:
            short r = -160;
            if (a_blRegistryOper == 0)
            {
                r = -1;
            }
            return r;
        case 4:
            return -15;
        case 5:
            short p = -162;
            if (a_blRegistryOper == 0)
            {
                p = -2;
            }
            return p;
        case 6:
            return -19;
        case 7:
            return -19;
        case 8:
            return -30;
        case 11:
            return -175;
        case 12:
            return -42;
        case 13:
            return -171;
        case 14:
            return -30;
        case 15:
            return -14;
        case 16:
            return -20;
        case 17:
            return -19;
        case 18:
            return -19;
        case 19:
            return -2;
        case 20:
            return -311;
        case 21:
            return -312;
        case 22:
            return -311;
        case 23:
            return -171;
        case 24:
            return -171;
        case 25:
            return -19;
        case 26:
            return -23;
        case 27:
            return -19;
        case 28:
            return -313;
        case 29:
            return -10;
        case 30:
            return -9;
        case 31:
            return -311;
        case 32:
            return -4;
        case 33:
            return -21;
        case 34:
            return -24;
        case 36:
            return -4;
        case 38:
            return -16;
        case 39:
            return -17;
        case 50:
            return -111;
        case 51:
            return -113;
        case 52:
            return -114;
        case 53:
            return -115;
        case 54:
            return -116;
        case 55:
            return -113;
        case 56:
        case 57:
        case 58:
        case 59:
        case 60:
            return -111;
        case 64:
            return -113;
        case 65:
            return -119;
        case 66:
            return -111;
        case 67:
            return -113;
        case 68:
            return -116;
        case 69:
            return -116;
        case 70:
            return -113;
        case 71:
            return -116;
        case 72:
            return -312;
        case 80:
            return -18;
        case 82:
            return -13;
        case 86:
            return -118;
        case 87:
            return -41;
        case 88:
            return -111;
        case 107:
            return -24;
        case 108:
            return -21;
        case 110:
            return -11;
        case 112:
            return -17;
        case 120:
            return -225;
        case 123:
            return -14;
        case 124:
            return -19;
        case 125:
            return -174;
        case 126:
            return -202;
        case 127:
            return -203;
        case 142:
            return -19;
        case 148:
            return -19;
        case 160:
            return -40;
        case 161:
            return -14;
        case 167:
            return -21;
        case 182:
            return -220;
        case 183:
            return -18;
        case 190:
        case 191:
        case 192:
        case 193:
            return -220;
        case 259:
            return -173;
        case 267:
            return -14;
        case 1056:
            return -283;
        case 1157:
            return -202;
        case 1229:
            return -110;
        case 1230:
            return -110;
        case 1231:
            return -112;
        case 1232:
            return -113;
        case 1233:
            return -112;
        case 1234:
            return -113;
        case 1235:
            return -111;
        case 1236:
            return -111;
        case 1243:
            return -108;
        case 1244:
            return -119;
        case 1245:
            return -119;
        case 1326:
            return -119;
        case 10004:
            return -120;
        case 10009:
            return -120;
        case 10013:
            return -120;
        case 10014:
            return -120;
        case 10022:
            return -120;
        case 10024:
            return -120;
        case 10035:
            return -173;
        case 10036:
            return -120;
        case 10037:
            return -120;
        case 10038:
            return -123;
        case 10039:
        case 10040:
        case 10041:
        case 10042:
        case 10043:
        case 10044:
        case 10045:
        case 10046:
        case 10047:
            return -120;
        case 10048:
            return -124;
        case 10049:
        case 10050:
        case 10051:
            return -120;
        case 10052:
            return -112;
        case 10053:
            return -110;
        case 10054:
            return -110;
        case 10055:
        case 10056:
            return -120;
        case 10057:
            return -110;
        case 10058:
        case 10059:
            return -120;
        case 10060:
            return -116;
        case 10061:
            return -110;
        case 10062:
            return -120;
        case 10063:
            return -115;
        case 10064:
            return -113;
        case 10065:
            return -113;
        case 10066:
        case 10067:
        case 10068:
        case 10069:
        case 10070:
            return -120;
        case 10071:
            return -113;
        case 10091:
            return -112;
        case 10092:
            return -120;
        case 10093:
            return -120;
        case 10101:
            return -110;
        case 11001:
            return -113;
        case 11002:
            return -116;
        case 11003:
            return -111;
        case 11004:
            return -120;
        default:
            return -300;
        }
    }
#if NATIVE_GLUE // C++/CLI glue: pointer arithmetic into native types that were never decompiled; it can't be compiled.
    internal static unsafe short cvh (C.g* p, i.B* ar_rcstrDescription)

    {
        dgi(ar_rcstrDescription, (i.B*)((byte*)p + 12));
        return 0;
    }
    internal static unsafe short cvi (C.g* p, i.B* ar_rcstrClsId)

    {
        dgi(ar_rcstrClsId, (i.B*)((byte*)p + 8));
        return 0;
    }
    internal static unsafe void cvs (a.H* p)

    {
        a.H* cs;
        
        cs = (a.H*)((byte*)p + 16);
        cvt(cs);
        cfq((c.C*)cs);
        return;
    }
    internal static unsafe i.G* cvw (i.G* p, i.G* r)

    {
        dgi((i.B*)((byte*)p + 4), (i.B*)((byte*)r + 4));
        dgi((i.B*)((byte*)p + 8), (i.B*)((byte*)r + 8));
        dgi((i.B*)((byte*)p + 12), (i.B*)((byte*)r + 12));
        return p;
    }
    internal static unsafe int cvy (c.C* p, i.G* newElement)

    {
        int index;
        
        index = *(int*)((byte*)p + 8);
        cvz(p, index, newElement);
        return index;
    }
    internal static unsafe void cvz (c.C* p, int nIndex, i.G* newElement)

    {
        i.G* element;
        
        if (nIndex < 0) {
            AfxThrowInvalidArgException();
        }
        if (nIndex >= *(int*)((byte*)p + 8)) {
            cfy(p, nIndex + 1, -1);
        }
        element = (i.G*)(nIndex * 16 + *(int*)((byte*)p + 4));
        dgi((i.B*)((byte*)element + 4), (i.B*)((byte*)newElement + 4));
        dgi((i.B*)((byte*)element + 8), (i.B*)((byte*)newElement + 8));
        dgi((i.B*)((byte*)element + 12), (i.B*)((byte*)newElement + 12));
        return;
    }
    internal static unsafe short cwf (D.i* p)

    {
        uint buffer;
        
        *(int*)((byte*)p + 12) = 0;
        buffer = (uint)(*(int*)((byte*)p + 8));
        if (buffer != 0u) {
            dgb((void*)buffer);
            *(int*)((byte*)p + 8) = 0;
        }
        return 0;
    }
    internal static unsafe short cwp (A.a* p, e.C* a_rtocLoggerObject)

    {
        *(int*)((byte*)p + 4) = (int)a_rtocLoggerObject;
        return 0;
    }
    internal static unsafe short cwp (A.a* p, A.a* a_rtocParentObject)

    {
        *(int*)((byte*)p + 4) = *(int*)((byte*)a_rtocParentObject + 4);
        return 0;
    }
    internal static unsafe int cxd (a.I* p)

    {
        int result;
        
        if (*(int*)((byte*)p + 1308) == 0) {
            result = 0;
        }
        else {
            result = 1;
        }
        return result;
    }
    internal static unsafe C.i* cxe (a.I* p)

    {
        return (C.i*)(*(int*)((byte*)p + 1308));
    }
    internal static unsafe short cxk (F.J* p, void** ar_rlpvBlockItem, int a_lIndex)

    {
        *(int*)ar_rlpvBlockItem = 0;
        if (a_lIndex == -2) {
            a_lIndex = 0;
        }
        else {
            if (a_lIndex == -3) {
                a_lIndex = *(int*)((byte*)p + 12) - 1;
            }
            if (a_lIndex < 0) {
                return -40;
            }
        }
        if (a_lIndex < *(int*)((byte*)p + 12)) {
            *(int*)ar_rlpvBlockItem = *(int*)((byte*)p + 4) + a_lIndex;
            return 0;
        }
        return -40;
    }
    internal static unsafe short cxn (F.J* p, uint* ar_rdwBlockSize)

    {
        *ar_rdwBlockSize = (uint)(*(int*)((byte*)p + 12));
        return 0;
    }
    internal static unsafe short cxq (F.J* p)

    {
        uint buffer;
        
        buffer = (uint)(*(int*)((byte*)p + 4));
        if (buffer != 0u) {
            dgb((void*)buffer);
            *(int*)((byte*)p + 4) = 0;
        }
        *(int*)((byte*)p + 8) = 0;
        *(int*)((byte*)p + 12) = 0;
        *(sbyte*)((byte*)p + 16) = 0;
        return 0;
    }
    internal static unsafe short cxs (F.J* p)

    {
        if (*((byte*)p + 16) == 0) {
            *(int*)((byte*)p + 12) = 0;
        }
        else {
            *(sbyte*)((byte*)p + 16) = 0;
            *(int*)((byte*)p + 4) = 0;
            *(int*)((byte*)p + 8) = 0;
            *(int*)((byte*)p + 12) = 0;
        }
        return 0;
    }
    internal static unsafe int cxu (F.J* p)

    {
        int result;
        uint buffer = (uint)(*(int*)((byte*)p + 4));
        int allocated = *(int*)((byte*)p + 8);
        int used = *(int*)((byte*)p + 12);
        
        if ((buffer == 0u) && (allocated != 0)) {
            result = 0;
        }
        else if ((buffer != 0u) && (allocated == 0)) {
            result = 0;
        }
        else if ((buffer == 0u) && (used != 0)) {
            result = 0;
        }
        else if ((buffer != 0u) && (used == 0)) {
            result = 0;
        }
        else if ((uint)allocated < (uint)used) {
            result = 0;
        }
        else {
            result = 1;
        }
        return result;
    }
    internal static unsafe short cyh (f.D* p, void* a_hTargetProcess, void** ar_lphImageHandle)

    {
        void* currentProcess;
        short result;
        
        *(int*)ar_lphImageHandle = 0;
        if (*((byte*)p + 8) == 0) {
            result = -42;
        }
        else {
            currentProcess = GetCurrentProcess();
            if (currentProcess == null) {
                result = -60;
            }
            else {
                result = -60;
                if (DuplicateHandle(currentProcess, *(int*)((byte*)p + 12), a_hTargetProcess, ar_lphImageHandle, 0u, 1, 2u) != 0) {
                    result = 0;
                }
            }
        }
        return result;
    }
    internal static unsafe short czg (H.A* p, int* ar_retOS)

    {
        *ar_retOS = *(int*)((byte*)p + 4);
        return 0;
    }
    internal static int czh (int a_enOSType)

    {
        int result = 0;
        
        if ((a_enOSType == 8) || (a_enOSType == 9) || (a_enOSType == 13) || (a_enOSType == 10)) {
            result = 1;
        }
        return result;
    }
    internal static unsafe short czs (g.g* p, uint a_dwKeyIndex, i.B* ar_rcstrKeyname)

    {
        int status;
        sbyte* keyName;
        short result;
        
        keyName = (sbyte*)dhy(257u);
        if (keyName != null) {
            status = RegEnumKeyA(*(int*)((byte*)p + 8), a_dwKeyIndex, keyName, 256u);
            if (status == 0) {
                dgi(ar_rcstrKeyname, keyName);
                dgb((void*)keyName);
                result = 0;
            }
            else {
                dgb((void*)keyName);
                result = TOConvAPIErrorToOpenError(status, 1);
            }
            return result;
        }
        return -30;
    }
    internal static unsafe short czv (g.g* p, sbyte* a_cstrValuename)

    {
        int status;
        
        status = RegDeleteValueA(*(int*)((byte*)p + 8), a_cstrValuename);
        if (status == 0) {
            return 0;
        }
        return TOConvAPIErrorToOpenError(status, 1);
    }
    internal static unsafe void daq (h.A* p, h.A.k* node)

    {
        h.A.k* current;
        
        *(int*)node = *(int*)((byte*)p + 16);
        *(int*)((byte*)p + 16) = (int)node;
        *(int*)((byte*)p + 12) = *(int*)((byte*)p + 12) - 1;
        if (*(int*)((byte*)p + 12) == 0) {
            current = (h.A.k*)(*(int*)((byte*)p + 4));
            if (current != null) {
                do {
                    current = (h.A.k*)(*(int*)current);
                } while (current != null);
            }
            *(int*)((byte*)p + 12) = 0;
            *(int*)((byte*)p + 16) = 0;
            *(int*)((byte*)p + 8) = 0;
            *(int*)((byte*)p + 4) = 0;
            dho(*(int*)((byte*)p + 20));
            *(int*)((byte*)p + 20) = 0;
        }
        return;
    }
    internal static unsafe void dar (h.F* ar, D.E** pElements, int nCount)

    {
        uint remaining;
        uint chunk;
        uint bytes;
        byte* data;
        
        if (nCount != 0 && pElements == null) {
            AfxThrowInvalidArgException();
        }
        remaining = (uint)nCount;
        data = (byte*)pElements;
        if ((*(int*)((byte*)ar + 24) & 1) == 0) {
            while (remaining > 0u) {
                if (remaining < 536870911u) {
                    chunk = remaining;
                }
                else {
                    chunk = 536870911u;
                }
                bytes = chunk * 4u;
                dgy(ar, (void*)data, bytes);
                remaining = remaining - chunk;
                data = data + bytes;
            }
        }
        else {
            while (remaining > 0u) {
                if (remaining < 536870911u) {
                    chunk = remaining;
                }
                else {
                    chunk = 536870911u;
                }
                bytes = chunk * 4u;
                if (dgx(ar, (void*)data, bytes) != bytes) {
                    AfxThrowArchiveException(3, 0);
                    return;
                }
                remaining = remaining - chunk;
                data = data + bytes;
            }
        }
        return;
    }
    internal static unsafe int dat (H.I* p)

    {
        return *(int*)((byte*)p + 8);
    }
    internal static unsafe int dau (H.I* p)

    {
        return *(int*)((byte*)p + 8) - 1;
    }
    internal static unsafe E.c* dax (H.I* p, int nIndex)

    {
        if ((nIndex >= 0) && (nIndex < *(int*)((byte*)p + 8))) {
            return (E.c*)(nIndex * 16 + *(int*)((byte*)p + 4));
        }
        AfxThrowInvalidArgException();
        return null;
    }
    internal static unsafe void dba (H.I* p, h.F* r)

    {
        if ((*(int*)((byte*)r + 24) & 1) == 0) {
            dha(r, (uint)(*(int*)((byte*)p + 8)));
        }
        else {
            uint count = dgz(r);
            dbb(p, (int)count, -1);
        }
        dbc(r, (E.c*)(*(int*)((byte*)p + 4)), *(int*)((byte*)p + 8));
        return;
    }
    internal static unsafe void dbc (h.F* ar, E.c* pElements, int nCount)

    {
        uint remaining;
        uint chunk;
        uint bytes;
        byte* data;
        
        if (nCount != 0 && pElements == null) {
            AfxThrowInvalidArgException();
        }
        remaining = (uint)nCount;
        data = (byte*)pElements;
        if ((*(int*)((byte*)ar + 24) & 1) == 0) {
            while (remaining > 0u) {
                if (remaining < 134217727u) {
                    chunk = remaining;
                }
                else {
                    chunk = 134217727u;
                }
                bytes = chunk * 16u;
                dgy(ar, (void*)data, bytes);
                remaining = remaining - chunk;
                data = data + bytes;
            }
        }
        else {
            while (remaining > 0u) {
                if (remaining < 134217727u) {
                    chunk = remaining;
                }
                else {
                    chunk = 134217727u;
                }
                bytes = chunk * 16u;
                if (dgx(ar, (void*)data, bytes) != bytes) {
                    AfxThrowArchiveException(3, 0);
                    return;
                }
                remaining = remaining - chunk;
                data = data + bytes;
            }
        }
        return;
    }
    internal static unsafe int dbd (C.i* hWnd, uint a_uiMessage, uint a_wParam, int a_lParam)

    {
        return DefWindowProcA(hWnd, a_uiMessage, a_wParam, a_lParam);
    }
    internal static unsafe short dbl (d.h* p, b.A* a_lptctoOwner)

    {
        *(int*)((byte*)p + 4) = (int)a_lptctoOwner;
        return 0;
    }
    internal static unsafe short dbm (d.h* p, uint a_dwMilSecs)

    {
        *(int*)((byte*)p + 12) = (int)a_dwMilSecs;
        return 0;
    }
    internal static unsafe short dbn (d.h* p, uint* ar_rdwMilSecs)

    {
        *ar_rdwMilSecs = (uint)(*(int*)((byte*)p + 12));
        return 0;
    }
    internal static unsafe short dbo (d.h* p, int a_lObjectId)

    {
        *(int*)((byte*)p + 28) = a_lObjectId;
        return 0;
    }
    internal static unsafe int dbq (d.h* p)

    {
        return *((byte*)p + 16);
    }
    internal static unsafe short dbs (d.h* p, byte a_blExclusive)

    {
        *((byte*)p + 17) = a_blExclusive;
        return 0;
    }
    internal static unsafe void dcb (h.d* p)

    {
        return;
    }
    internal static unsafe short dcn (B.b* p)

    {
        uint windowHandle;
        short result;
        
        windowHandle = (uint)(*(int*)((byte*)p + 32));
        if (windowHandle == 0u) {
            result = 0;
        }
        else {
            SetWindowLongA(windowHandle, -21, 0);
            if (DestroyWindow(*(int*)((byte*)p + 32)) == 0) {
                result = -100;
            }
            else {
                if (*(int*)((byte*)p + 44) != 0) {
                    if (UnregisterClassA((sbyte*)((byte*)p + 48), 0) == 0) {
                        return -100;
                    }
                    *(int*)((byte*)p + 44) = 0;
                }
                result = 0;
                *(int*)((byte*)p + 32) = 0;
            }
        }
        return result;
    }
    internal static unsafe void dcq (B.b* p)

    {
        return;
    }
    [DebuggerStepThrough]
    internal static unsafe void dcr (g.D* p)

    {
        IntPtr handlePointer;
        GCHandle handle;
        
        handlePointer = new IntPtr(*(int*)p);
        handle = (GCHandle)handlePointer;
        handle.Free();
        *(int*)p = 0;
        return;
    }
    internal static unsafe void dcv (B.i* p)

    {
        ddx((A.H*)((byte*)p + 8));
        return;
    }
    internal static unsafe void dcw (J.c* p)

    {
        ddt((H.h*)((byte*)p + 8));
        return;
    }
    internal static unsafe int dds (H.h* p, i.g* newElement)

    {
        int index;
        i.g* element;
        
        index = *(int*)((byte*)p + 8);
        if (index < 0) {
            AfxThrowInvalidArgException();
        }
        deb(p, index + 1, -1);
        element = (i.g*)(index * 8 + *(int*)((byte*)p + 4));
        dgi((i.B*)element, (i.B*)newElement);
        dgi((i.B*)((byte*)element + 4), (i.B*)((byte*)newElement + 4));
        return index;
    }
    internal static unsafe void ddu (H.h* p, h.F* r)

    {
        if ((*(int*)((byte*)r + 24) & 1) == 0) {
            dha(r, (uint)(*(int*)((byte*)p + 8)));
        }
        else {
            uint count = dgz(r);
            deb(p, (int)count, -1);
        }
        dec(r, (i.g*)(*(int*)((byte*)p + 4)), *(int*)((byte*)p + 8));
        return;
    }
    internal static unsafe int ddw (A.H* p, A.F* newElement)

    {
        int index;
        
        index = *(int*)((byte*)p + 8);
        dee(p, index, newElement);
        return index;
    }
    internal static unsafe void ddy (A.H* p, h.F* r)

    {
        if ((*(int*)((byte*)r + 24) & 1) == 0) {
            dha(r, (uint)(*(int*)((byte*)p + 8)));
        }
        else {
            uint count = dgz(r);
            ded(p, (int)count, -1);
        }
        def(r, (A.F*)(*(int*)((byte*)p + 4)), *(int*)((byte*)p + 8));
        return;
    }
#endif
}
