#!/usr/bin/env python3
# Stand-in content: this script writes blank placeholder content (solid-colour
# textures, silent sounds and songs, rectangle fonts, pass-through effects) in
# MonoGame 3.8.3 DesktopGL's XNB formats. The real art, sound, fonts and shaders
# are not in the repository.
#
# Usage: python3 placeholders.py <assets.txt> <outdir>
# assets.txt lines are "Type<TAB>name" (backslash names); each asset becomes
# <outdir>/<name with / for \>.xnb (songs also get a silent .ogg beside it).
# Outputs newer than this script and the list are left alone.
import os
import re
import struct
import sys
import zlib

CONTENT = 'Microsoft.Xna.Framework.Content.'
XNA = 'Microsoft.Xna.Framework'
TEXTURE_READER = CONTENT + 'Texture2DReader, ' + XNA + '.Graphics'
GREY = bytes([128, 128, 128, 255])  # opaque mid-grey (premultiplied)


def i32(v):
    return struct.pack('<i', v)


def uvar(n):  # 7-bit encoded int
    out = b''
    while n >= 0x80:
        out += bytes([n & 0x7F | 0x80])
        n >>= 7
    return out + bytes([n])


def string(s):
    b = s.encode()
    return uvar(len(b)) + b


def xnb(readers, payload):
    body = uvar(len(readers)) + b''.join(string(r) + i32(0) for r in readers)
    body += uvar(0) + uvar(1) + payload  # no shared resources; primary object uses reader 1
    return b'XNBd' + bytes([5, 0]) + i32(len(body) + 10) + body


# ---- Texture2D --------------------------------------------------------------

def texture_payload(w, h, pixels):
    return struct.pack('<5i', 0, w, h, 1, len(pixels)) + pixels  # SurfaceFormat.Color, 1 level


def texture_size(name):
    if name in ('Textures\\FX\\bossShieldSpectrum', 'Textures\\targetFillColor'):
        return 256, 4  # read pixel by pixel along x = 0..255
    m = re.search(r'(\d+)x(\d+)$', name)
    if m:
        return int(m.group(1)), int(m.group(2))
    m = re.search(r'light_circle(\d+)$', name)
    if m:
        return int(m.group(1)), int(m.group(1))
    return 64, 64


def texture(name):
    w, h = texture_size(name)
    return xnb([TEXTURE_READER], texture_payload(w, h, GREY * (w * h)))


# ---- SoundEffect: 100 ms of 16-bit mono 22050 Hz silence ----------------------

def sound(name):
    samples = 2205
    fmt = struct.pack('<hhiihhh', 1, 1, 22050, 44100, 2, 16, 0)  # WAVEFORMATEX, PCM
    payload = i32(len(fmt)) + fmt + i32(2 * samples) + bytes(2 * samples)
    payload += struct.pack('<3i', 0, samples, 100)  # loop start, loop length, duration ms
    return xnb([CONTENT + 'SoundEffectReader, ' + XNA], payload)


# ---- Song: xnb pointing at a silent Ogg Vorbis file beside it -------------------

def song(name):
    payload = string(name.split('\\')[-1] + '.ogg') + uvar(2) + i32(3000)  # path, Int32Reader, ms
    return xnb([CONTENT + 'SongReader, ' + XNA, CONTENT + 'Int32Reader'], payload)


class Bits:  # Vorbis packs fields least significant bit first
    def __init__(self):
        self.value = self.count = 0

    def put(self, value, n):
        self.value |= value << self.count
        self.count += n

    def bytes(self):
        return self.value.to_bytes((self.count + 7) // 8, 'little')


CRC_TABLE = []
for i in range(256):
    r = i << 24
    for _ in range(8):
        r = ((r << 1) ^ 0x04C11DB7) if r & 0x80000000 else r << 1
    CRC_TABLE.append(r & 0xFFFFFFFF)


def ogg_page(packets, flags, granule, seq):
    lacing = b''.join(bytes([255] * (len(p) // 255) + [len(p) % 255]) for p in packets)
    page = b'OggS' + struct.pack('<BBqIII', 0, flags, granule, 1, seq, 0)
    page += bytes([len(lacing)]) + lacing + b''.join(packets)
    crc = 0
    for b in page:
        crc = ((crc << 8) & 0xFFFFFFFF) ^ CRC_TABLE[(crc >> 24) ^ b]
    return page[:22] + struct.pack('<I', crc) + page[26:]


def silent_ogg():
    """About 3 s of mono 22050 Hz Ogg Vorbis; every audio packet says 'floor unused'."""
    ident = b'\x01vorbis' + struct.pack('<IBIiiiB', 0, 1, 22050, 0, 0, 0, 0xB8) + b'\x01'  # blocks 256/2048
    vendor = b'placeholder'
    comment = b'\x03vorbis' + i32(len(vendor)) + vendor + i32(0) + b'\x01'
    s = Bits()
    for c in b'\x05vorbis':
        s.put(c, 8)
    s.put(0, 8)                                                   # 1 codebook:
    s.put(0x564342, 24); s.put(1, 16); s.put(2, 24)               # 1 dimension, 2 entries
    s.put(0, 1); s.put(0, 1); s.put(0, 5); s.put(0, 5); s.put(0, 4)  # lengths 1, 1; no lookup
    s.put(0, 6); s.put(0, 16)                                     # 1 time-domain placeholder
    s.put(0, 6); s.put(1, 16); s.put(0, 5); s.put(1, 2); s.put(7, 4)  # floor 1, no partitions
    s.put(0, 6); s.put(1, 16); s.put(0, 24); s.put(128, 24); s.put(15, 24)  # residue 1
    s.put(0, 6); s.put(0, 8); s.put(0, 3); s.put(0, 1)            # 1 class, classbook 0, no books
    s.put(0, 6); s.put(0, 16); s.put(0, 1); s.put(0, 1); s.put(0, 2)  # mapping 0, 1 submap
    s.put(0, 8); s.put(0, 8); s.put(0, 8)                         # submap: floor 0, residue 0
    s.put(1, 6)                                                   # 2 modes, both short blocks
    for _ in range(2):
        s.put(0, 1); s.put(0, 16); s.put(0, 16); s.put(0, 8)
    s.put(1, 1)                                                   # framing
    pages = [ogg_page([ident], 2, 0, 0), ogg_page([comment, s.bytes()], 0, 0, 1)]
    total = 518  # each short block after the first yields 128 samples: 517 * 128 ~ 3 s
    done = 0
    while done < total:
        n = min(255, total - done)
        done += n
        pages.append(ogg_page([b'\x00'] * n, 4 if done == total else 0, (done - 1) * 128, len(pages)))
    return b''.join(pages)


# ---- SpriteFont: rectangle glyphs for ASCII 32..126 -------------------------------

def font(name):
    pt = int(re.search(r'(\d+)$', name).group(1))
    em = round(pt * 96 / 72)
    gw = em // 2
    # texture: a white glyph cell and a blank cell (for the space) side by side
    tex = texture_payload(2 * gw, em, (b'\xff' * 4 * gw + b'\x00' * 4 * gw) * em)
    chars = range(32, 127)
    rects = b''.join(struct.pack('<4i', gw if c == 32 else 0, 0, gw, em) for c in chars)
    payload = uvar(2) + tex
    payload += uvar(3) + i32(len(chars)) + rects                                   # glyph bounds
    payload += uvar(3) + i32(len(chars)) + struct.pack('<4i', 0, 0, gw, em) * len(chars)  # cropping
    payload += uvar(5) + i32(len(chars)) + bytes(chars)                            # characters
    payload += i32(em) + struct.pack('<f', 0)                                      # line spacing, spacing
    payload += uvar(7) + i32(len(chars)) + struct.pack('<3f', 0, gw, max(1, gw // 6)) * len(chars)
    payload += b'\x01?'                                                            # default character
    readers = [CONTENT + 'SpriteFontReader, ' + XNA + '.Graphics', TEXTURE_READER,
               CONTENT + 'ListReader`1[[' + XNA + '.Rectangle, ' + XNA + ']]',
               CONTENT + 'RectangleReader',
               CONTENT + 'ListReader`1[[System.Char, mscorlib]]',
               CONTENT + 'CharReader',
               CONTENT + 'ListReader`1[[' + XNA + '.Vector3, ' + XNA + ']]',
               CONTENT + 'Vector3Reader']
    return xnb(readers, payload)


# ---- Effect: MGFX 10, OpenGL, one pass-through pixel shader ---------------------

M = ('MatrixTransform', 'matrix')
BLUR33 = [M, ('weights', 'float', 33), ('offsets', 'vec2', 33), ('colorMapTexture', 'tex')]
BLUR17 = [M, ('weights', 'float', 17), ('offsets', 'vec2', 17), ('colorMapTexture', 'tex')]
WH = [('Width', 'float'), ('Height', 'float')]
# effect (last name part) -> (techniques, parameters). SceneMask, Decal and Blur are
# never drawn with, but MonoGame needs at least one technique, so each gets one.
EFFECTS = {
    'SceneMask': (['SceneMask'], [M]),
    'Decal': (['Decal'], [M]),
    'Blur': (['Blur'], [M]),
    'Selection': (['Selection'], [M] + WH),
    'Normalmap': (['NormalMap'], [M] + WH),
    'Lighting': (['GlobalLight'], [M, ('FadeAmount', 'float'), ('MinLight', 'float'),
                                   ('Direction', 'vec3'), ('Ambient', 'vec4'), ('Diffuse', 'vec4')]),
    'GaussianBlur': (['GaussianBlur'], BLUR33),
    'GaussianBlur8': (['GaussianBlur'], BLUR17),
    'Heat': (['WaterSplash', 'Heat', 'Shockwave'],
             [M, ('Magnitude', 'float'), ('Timer', 'float'), ('StoreAlpha', 'bool'),
              ('UseAlpha', 'bool'), ('Alpha', 'float')] + WH),
    'Bubble': (['Bubbles'], [M, ('Magnitude', 'float')] + WH + [('Position', 'vec2')]),
    'BloodDecals': (['Blood'], [M]),
    'Zapper': (['Electricity'], [M, ('Position', 'vec2'), ('NW', 'vec2'), ('SE', 'vec2'),
                                 ('Direction', 'vec2'), ('AnimationFrame', 'float')]),
}
# kind -> (class, type, rows, columns); class 0 scalar, 1 vector, 2 matrix, 3 object;
# type 1 bool, 3 float, 7 Texture2D
KINDS = {'float': (0, 3, 1, 1), 'bool': (0, 1, 1, 1), 'vec2': (1, 3, 1, 2), 'vec3': (1, 3, 1, 3),
         'vec4': (1, 3, 1, 4), 'matrix': (2, 3, 4, 4), 'tex': (3, 7, 0, 0)}

PIXEL_SHADER = b'''#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform sampler2D ps_s0;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
	gl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;
}
'''


def parameter(name, kind, count=0):
    cls, typ, rows, cols = KINDS[kind]
    out = bytes([cls, typ]) + string(name) + string('') + i32(0) + bytes([rows, cols])
    if count:  # array: elements, no struct members, no data of its own
        return out + i32(count) + parameter('', kind) * count + i32(0)
    return out + i32(0) + i32(0) + (bytes(4 * rows * cols) if typ in (1, 3) else b'')


def effect(name):
    techniques, params = EFFECTS[name.split('\\')[-1]]
    params = params + [('Texture', 'tex')]  # the sampler's parameter (slot 0, SpriteBatch's texture)
    shader = b'\x00' + i32(len(PIXEL_SHADER)) + PIXEL_SHADER    # pixel shader
    shader += bytes([1, 0, 0, 0, 0]) + string('ps_s0') + bytes([len(params) - 1])  # 1 sampler: 2D, slot 0
    shader += b'\x00\x00'                                        # no cbuffers, no attributes
    body = i32(0) + i32(1) + shader                              # no cbuffers, 1 shader
    body += i32(len(params)) + b''.join(parameter(*p) for p in params)
    body += i32(len(techniques))
    for t in techniques:  # one pass: keep SpriteBatch's vertex shader (-1), pixel shader 0, no states
        body += string(t) + i32(0) + i32(1) + string('') + i32(0) + i32(-1) + i32(0) + b'\x00\x00\x00'
    body += b'MGFX'
    key = struct.unpack('<i', struct.pack('<I', zlib.crc32(name.encode() + body)))[0]
    blob = b'MGFX' + bytes([10, 0]) + i32(key) + body
    return xnb([CONTENT + 'EffectReader, ' + XNA + '.Graphics'], i32(len(blob)) + blob)


# ---- main --------------------------------------------------------------------------

WRITERS = {'Texture2D': texture, 'SoundEffect': sound, 'Song': song, 'SpriteFont': font,
           'Effect': effect}


def main():
    if len(sys.argv) != 3:
        sys.exit('usage: placeholders.py <assets.txt> <outdir>')
    listfile, outdir = sys.argv[1], sys.argv[2]
    newest_input = max(os.path.getmtime(__file__), os.path.getmtime(listfile))
    ogg = None
    written = total = 0
    with open(listfile, encoding='utf-8') as f:
        lines = [line.rstrip('\r\n') for line in f if line.strip()]
    for line in lines:
        kind, name = line.split('\t')
        base = os.path.join(outdir, *name.split('\\'))
        outputs = [(base + '.xnb', WRITERS[kind])]
        if kind == 'Song':
            outputs.append((base + '.ogg', None))
        for path, writer in outputs:
            total += 1
            if os.path.exists(path) and os.path.getmtime(path) > newest_input:
                continue
            if writer is None:
                ogg = ogg or silent_ogg()
                data = ogg
            else:
                data = writer(name)
            os.makedirs(os.path.dirname(path), exist_ok=True)
            with open(path + '.tmp', 'wb') as out:
                out.write(data)
            os.replace(path + '.tmp', path)
            written += 1
    print('placeholders: %d written, %d up to date' % (written, total - written))


if __name__ == '__main__':
    main()
