# Writes the blank placeholder cursors for the missing art: 32x32, 1 bit per pixel, every pixel
# transparent (AND mask all ones, XOR image all zeros), hotspot at 0,0.
import struct

def blank_cursor():
    header = struct.pack('<IiiHHIIiiII', 40, 32, 64, 1, 1, 0, 0, 0, 0, 2, 0)
    palette = b'\x00\x00\x00\x00\xff\xff\xff\x00'
    image = header + palette + b'\x00' * (32 * 4) + b'\xff' * (32 * 4)
    return struct.pack('<HHH', 0, 2, 1) + struct.pack('<BBBBHHII', 32, 32, 2, 0, 0, 0, len(image), 22) + image

for name in ('GimbalCursor.cur', 'GimbalDragCursor.cur'):
    with open(name, 'wb') as f:
        f.write(blank_cursor())
